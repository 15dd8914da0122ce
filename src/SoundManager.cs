/*
 * Loads sound effects and songs through the game's content manager on first use and keeps them
 * cached by asset name. Effects play as separate instances whose volume falls with distance and
 * whose pan comes from the object's angle to the camera view. Background music cycles through a
 * fixed playlist: automatic repeat is turned off, and a state-change handler starts the next track
 * whenever one stops. In benchmark mode playback is skipped, and so is loading for effects and
 * music.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Hackwork.GameObjects;

namespace Hackwork
{
    public class SoundManager
    {
        Dictionary<string, SoundEffect> mSounds;
        Dictionary<string, Song> mSongs;
        List<Song> mBgMusic = new List<Song>();
        int mCurrentTrack;
        Hackwork mHackwork;
        static readonly string[] sMusicFiles = 
        {
            "Soundtrack/MainMenu", "Soundtrack/Titel3", "Soundtrack/Titel4"
        };
        /// <summary>
        /// Instances still alive; stopped ones are disposed lazily on the next PlaySound or all at
        /// once by StopSoundEffects.
        /// </summary>
        List<SoundEffectInstance> mPlayingEffects = new List<SoundEffectInstance>();
        public SoundManager(Hackwork h)
        {
            mSounds = new Dictionary<string, SoundEffect>();
            mSongs = new Dictionary<string, Song>();
            mHackwork = h;
            MediaPlayer.IsRepeating = true;
        }
        /// <summary>
        /// Example: a distance of 250 gives volume 0.5, and at 500 or more the sound is skipped
        /// entirely.
        /// </summary>
        public void PlaySound(string asset, float distance = 0.0f, float pan = 0.0f)
        {
            if (mHackwork.BenchmarkMode)
            {
                return;
            }
            PreloadSoundAsset(asset);
            float vol = 1.0f - 0.002f * distance;
            if (vol <= 0.0f)
            {
                return;
            }
            //for performance, sounds may overlap
            for (int i = 0; i < mPlayingEffects.Count; ++i)
            {
                if (mPlayingEffects[i].State == SoundState.Stopped)
                {
                    mPlayingEffects[i].Dispose();
                    mPlayingEffects.RemoveAt(i);
                    --i;
                }
            }
            // PreloadSoundAsset above has already cached the asset, so this lookup can run after
            // the benchmark check.
            SoundEffectInstance effect = mSounds[asset].CreateInstance();
            mPlayingEffects.Add(effect);
            effect.Volume = vol;
            effect.Pan = pan;
            effect.Play();
        }
        /// <summary>
        /// The camera position and look point are flattened to the XZ plane; on the mini map the
        /// sound plays centred at full volume.
        /// </summary>
        public void PlayPositionalSound(string asset, Camera cam, Vector2 objectPos)
        {
            Vector2 camPos = new Vector2(cam.Position.X, cam.Position.Z);
            Vector2 camZVec = cam.LookPointInXzPlane - camPos;
            Vector2 objVec = objectPos - camPos;

            if (cam.MiniMap)
            {
                PlaySound(asset);
                return;
            }

            // Acos of the normalised dot product gives the unsigned angle, and the sign of the 2D
            // cross product then sets the side.
            float angle = (float)Math.Acos(Vector2.Dot(camZVec, objVec) / (camZVec.Length() * objVec.Length()));
            if (camZVec.X * objVec.Y - camZVec.Y * objVec.X < 0)
            {
                angle = -angle;
            }
            float degrees = MathHelper.ToDegrees(angle);
            //between - 180 and 180
            if (degrees < -90)
            {
                // Angles behind the listener are folded to the front on the same side: 135 becomes
                // 45 and -120 becomes -60, so dividing by 90 yields a pan from -1 to 1.
                degrees = -90 - (degrees + 90);
            }
            if (degrees > 90)
            {
                degrees = 90 - (degrees - 90);
            }
            degrees /= 90.0f;

            //http://msdn.microsoft.com/en-us/library/system.double.isnan.aspx
            if(float.IsNaN(degrees))
            {
                // NaN comes from a zero-length vector, such as an object at the camera's position,
                // or from rounding that pushes the acos input past 1; it is centred.
                degrees = 0;
            }

            if (degrees > 1.0f)
            {
                degrees = 1.0f;
            }
            if (degrees < -1.0f)
            {
                degrees = -1.0f;
            }

            PlaySound(asset, Vector2.Distance(camPos, objectPos), degrees);
        }
        public void StopSoundEffects()
        {
            foreach(SoundEffectInstance sei in mPlayingEffects)
            {
                sei.Stop();
                sei.Dispose();
            }
            mPlayingEffects.Clear();
        }
        /// <summary>
        /// Songs are added to the playlist only when first loaded, so repeated calls do not
        /// duplicate tracks; playback restarts from the first track.
        /// </summary>
        public void PlayBackgroundMusic()
        {
            if(mHackwork.BenchmarkMode)
            {
                return;
            }
            foreach (string musicFile in sMusicFiles)
            {
                if (!mSongs.ContainsKey(musicFile))
                {
                    mSongs.Add(musicFile, mHackwork.Content.Load<Song>(musicFile));
                    mBgMusic.Add(mSongs[musicFile]);
                }
            }
            // This overrides the repeat set in the constructor, so the end of a track raises the
            // stop state that the handler uses to advance.
            MediaPlayer.IsRepeating = false;
            MediaPlayer.MediaStateChanged += new EventHandler<EventArgs>(MediaPlayerStateChanged);
            MediaPlayer.Play(mBgMusic[0]);
            mCurrentTrack = 0;
        }

        void MediaPlayerStateChanged(object sender, EventArgs e)
        {
            if (MediaPlayer.State == MediaState.Stopped)
            {
                if (mBgMusic.Count == 0)
                {
                    return;
                }
                // The index wraps around the playlist: with three tracks, track 2 is followed by
                // track 0.
                mCurrentTrack = ++mCurrentTrack % mBgMusic.Count;
                MediaPlayer.Play(mBgMusic[mCurrentTrack]);
            }
        }
        public void PreloadSoundAsset(string asset)
        {
            if (mHackwork.BenchmarkMode)
            {
                return;
            }
            if (!mSounds.ContainsKey(asset))
            {
                mSounds.Add(asset, mHackwork.Content.Load<SoundEffect>(asset));
            }
        }
        public void StopBackgroundMusic()
        {
            // Without its handler the stop does not start the next track.
            MediaPlayer.MediaStateChanged -= MediaPlayerStateChanged;
            MediaPlayer.Stop();
        }
        public void RestartBackgroundMusic()
        {
        }
        /// <summary>
        /// The value is passed straight through, so it uses MediaPlayer's 0 to 1 scale.
        /// </summary>
        public void SetMusicVolume(float percent)
        {
            MediaPlayer.Volume = percent;
        }
        /// <summary>
        /// MasterVolume scales every sound effect instance, including ones already playing.
        /// </summary>
        public void SetSoundeffectVolume(float percent)
        {
            SoundEffect.MasterVolume = percent;
        }
    }
}
