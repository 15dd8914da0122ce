/*
 * Base class for objects that live on a screen. Subclasses override the empty Draw, Update and
 * LoadContent hooks. The Hackwork reference is skipped by serialization and has to be restored
 * through Unserialized.
 */
using Hackwork.Screens;

namespace Hackwork.GameObjects
{
    [System.Serializable]
    public abstract class Entity
    {
        [System.NonSerialized()]
        private Hackwork mHackwork;
        private readonly Screen mScreen;

        public Entity(Hackwork h, Screens.Screen s)
        {
            mHackwork = h;
            mScreen = s;
        }

        protected Hackwork Hackwork
        {
            get { return mHackwork; }
        }

        protected Screen Screen
        {
            get { return mScreen; }
        }

        public virtual void Draw() { }
        public virtual void Update() { }
        public virtual void LoadContent() { }

        /// <summary>
        /// Call this after deserialization; until then the Hackwork property returns null.
        /// </summary>
        public virtual void Unserialized(Hackwork h)
        {
            mHackwork = h;
        }
    }
}
