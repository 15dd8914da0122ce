/*
 * Keeps one player's idle viruses in per-OS towers, places them in 3D stacks and hands them out
 * for moves and attacks. Viruses leave a tower through SendViruses, which queues path requests on
 * the screen's PathFinder and parks the viruses in VirusesToSend. Update polls those results each
 * frame and starts each move, or puts a virus back into its tower when no path comes back.
 * AddVirus, RemoveVirus, DestroyVirus and Attack change a tower and then re-animate the rest so
 * the stacks close up. Positions come from a virus's index in its list, so list order is the
 * stacking order.
 */
using System;
using System.Collections.Generic;
using Hackwork.Screens;
using Microsoft.Xna.Framework;

namespace Hackwork.GameObjects
{
    [Serializable]
    public class VirusCollection : Entity
    {
        const float VirusHeight = 2f;
        /// <summary>
        /// Viruses per stack level: index i sits at level i / 10, and each further level is shifted
        /// 3 units along X.
        /// </summary>
        const int VirusPerTower = 10;
        const double AnimationTime = 500;

        Frame mFrame;
        /// <summary>
        /// One list per OS. Every lookup indexes the dictionary directly, so all three keys must
        /// stay present, as the constructor sets them.
        /// </summary>
        Dictionary<OsType, List<Virus>> mViruses;
        /// <summary>
        /// Viruses taken out of the towers whose path request is still pending; Update consumes
        /// them front to back.
        /// </summary>
        List<Virus> mVirusesToSend;
        /// <summary>
        /// Position that the cached arc in mLastArc was computed for, so SendVirus skips ClosestArc
        /// when consecutive viruses stand at the same place.
        /// </summary>
        Vector2 mLastPosArc;
        Vector2 mLastArc; 

        GameScreen GameScreen
        {
            get { return (GameScreen) Screen; }
        }

        public Vector2 Position2D
        {
            set { mFrame.Position2D = value; }
        }

        public int TotalVirusCount
        {
            get
            {
                return mViruses[OsType.Apple].Count + mViruses[OsType.Linux].Count + mViruses[OsType.Windows].Count;
            }
        }

        public Dictionary<OsType, List<Virus>> Viruses
        {
            get { return mViruses; }
        }

        public List<Virus> VirusesToSend
        {
            get { return mVirusesToSend; }
        }

        public VirusCollection(Hackwork h, Screen s)
            : base(h, s)
        {
            mViruses = new Dictionary<OsType, List<Virus>>
                           {
                               {OsType.Windows, new List<Virus>()},
                               {OsType.Linux, new List<Virus>()},
                               {OsType.Apple, new List<Virus>()}
                           };
            mVirusesToSend = new List<Virus>();
            mFrame = Frame.Origin;
            mLastArc=new Vector2();
            mLastPosArc = new Vector2();
        }

        public override void Update()
        {
            foreach (var os in mViruses)
            {
                for (int i = 0; i < os.Value.Count; i++)
                {
                    os.Value[i].Update();
                }
            }

            // Results are taken in send order. An empty path ends the loop for this frame and
            // leaves that virus at the head, so it and every virus behind it wait for the next
            // Update.
            while (mVirusesToSend.Count > 0)
            {
                var virus = mVirusesToSend[0];
                var path = GameScreen.PathFinder.GetResult(virus);
                // No path: the virus goes back on top of its own tower and is removed from the
                // screen entity list that SendVirus added it to.
                if (path == null)
                {
                    mViruses[virus.VirusType].Add(virus);
                    mVirusesToSend.RemoveAt(0);
                    GameScreen.Entities.Remove(virus);
                    continue;
                }
                if (path.Count == 0)
                    return;

                // Re-stacks the tower the virus came from, now that it has left; the move starts
                // by rolling to the path's first point.
                AnimateVirusesToNewPosition(virus.VirusType);
                mVirusesToSend.RemoveAt(0);
                virus.RollTo(new Vector2(path[0].X, path[0].Y));
                virus.MoveTo(path);
            }
        }

        public override void Draw()
        {
            foreach (var virusOs in mViruses)
            {
                foreach (var virus in virusOs.Value)
                {
                    // ForceDraw is held true only for the duration of this Draw call and cleared
                    // afterwards.
                    virus.ForceDraw = true;
                    virus.Draw();
                    virus.ForceDraw = false;
                }
            }
        }

        public void AddVirus(Virus virus)
        {
            // The new virus takes the last index, the bottom slot of the last level; e.g. with 12
            // Windows viruses it lands at index 11, level 1, Y = 1. It rolls there over the ground
            // (X and Z of the 3D slot). The others shift because the count grew, so they are
            // animated, and ignoreLast keeps that animation from overriding the roll.
            mViruses[virus.VirusType].Add(virus);
            var pos = VirusPosition(VirusCount(virus.VirusType) - 1, virus.VirusType);

            virus.ClearRoute();
            virus.RollTo(new Vector2(pos.X, pos.Z));
            AnimateVirusesToNewPosition(virus.VirusType, true);
        }

        public bool RemoveVirus(OsType os)
        {
            // An empty tower returns false without touching anything; otherwise the last virus
            // dies and the rest are re-stacked.
            if (VirusCount(os) == 0)
                return false;

            mViruses[os][VirusCount(os) - 1].Die();
            mViruses[os].RemoveAt(VirusCount(os) - 1);
            AnimateVirusesToNewPosition(os);

            return true;
        }

        public bool DestroyVirus(OsType os)
        {
            if (VirusCount(os) == 0)
                return false;

            // Same steps as RemoveVirus, but passes true to Die.
            mViruses[os][VirusCount(os) - 1].Die(true);
            mViruses[os].RemoveAt(VirusCount(os) - 1);
            AnimateVirusesToNewPosition(os);

            return true;
        }

        public void Attack(Virus attackingVirus, int destroyVirusNumber = 1)
        {
            Vector2 middle = Vector2.Zero;
            OsType[] oses = (OsType[])Enum.GetValues(typeof(OsType));
            Virus attackedVirus = null;
            // Walks the OS values in Enum.GetValues order, always taking the last virus of a
            // tower. The i-- keeps the loop on the same OS until that tower is empty, and j counts
            // defenders taken. Example: destroyVirusNumber 3, first OS has 2 and second has 5
            // gives two defenders from the first and one from the second.
            for (int j = 0, i = 0; i < oses.Length && j < destroyVirusNumber; i++)
            {
                if (VirusCount(oses[i]) != 0)
                {
                    attackedVirus = mViruses[oses[i]][VirusCount(oses[i]) - 1];
                    if (j == 0)
                        middle = (attackingVirus.Position2D + attackedVirus.Position2D) * 0.5f;
                    attackingVirus.AttackedViruses.Add(attackedVirus);
                    mViruses[oses[i]][VirusCount(oses[i]) - 1].DefendsAgainst = attackingVirus;
                    // The defender leaves the tower and becomes a free screen entity, with the
                    // link recorded on both sides through AttackedViruses and DefendsAgainst.
                    GameScreen.Entities.Add(attackedVirus);
                    mViruses[oses[i]][VirusCount(oses[i]) - 1].ClearRoute();
                    mViruses[oses[i]][VirusCount(oses[i]) - 1].RollTo(middle);
                    mViruses[oses[i]].RemoveAt(VirusCount(oses[i]) - 1);
                    i--;
                    // Stops once the whole collection is empty, before j is counted.
                    if (TotalVirusCount == 0)
                        break;
                    j++;
                }
            }

            attackingVirus.ClearRoute();
            attackingVirus.RollTo(middle);
            if (attackedVirus != null && attackedVirus.VirusOwner == 0)
                attackingVirus.ForceDraw = true;

            // All three towers are re-stacked, since defenders may have come from any of them.
            AnimateVirusesToNewPosition(OsType.Apple);
            AnimateVirusesToNewPosition(OsType.Windows);
            AnimateVirusesToNewPosition(OsType.Linux);
        }

        public void RemoveAllViruses()
        {
            foreach (var os in mViruses)
            {
                foreach (var virus in os.Value)
                {
                    virus.Die();
                }
            }

            // The lists are emptied only after every virus has had Die called; the dictionary keys
            // stay.
            mViruses[OsType.Apple].Clear();
            mViruses[OsType.Linux].Clear();
            mViruses[OsType.Windows].Clear();
        }

        /// <summary>
        /// Picks the topmost virus with no destination yet and removes it from its tower.
        /// </summary>
        Virus SendVirus(Node targetNode, OsType os)
        {
            // Precondition: the tower for os is not empty, which SendViruses ensures by capping
            // the count. If every virus already has a destination, the loop ends on index 0 and
            // that virus is reassigned.
            var virus = mViruses[os][VirusCount(os) - 1];
            for (int i = VirusCount(os) - 1; i >= 0; i--)
            {
                virus = mViruses[os][i];
                if (virus.Destination == null) break;
            }
            virus.Destination = targetNode;

            if (!mLastPosArc.Equals(virus.Position2D))
            {
                mLastPosArc = virus.Position2D;
                mLastArc = GameScreen.Graph.ClosestArc(virus.Position2D);
            }
            // The path request starts from the nearest graph arc rather than the virus position;
            // Update later polls its result with GetResult.
            GameScreen.PathFinder.AddTask(mLastArc, targetNode.Position, virus);

            mVirusesToSend.Add(virus);
            mViruses[os].Remove(virus);
            // The virus becomes a screen entity while travelling; Update removes it again if no
            // path is found.
            GameScreen.Entities.Add(virus);
            return virus;
        }


        public List<Virus> SendViruses(Node targetNode, List<int> virusNr)
        {
            var viruses = new List<Virus>();
            if (TotalVirusCount == 0)
                return viruses;
            var oses = Enum.GetValues(typeof(OsType));
            // virusNr is read by each OS's position in Enum.GetValues order, so it needs at least
            // one entry per OsType. A request larger than a tower is capped to what the tower
            // holds.
            for (var j = 0; j < oses.Length; j++)
            {
                var os = (OsType) oses.GetValue(j);

                var minViruses = Math.Min(VirusCount(os), virusNr[j]);

                for (int i = 0; i < minViruses; i++)
                {
                    viruses.Add(SendVirus(targetNode, os));
                }
            }

            return viruses;
        }

        public int VirusCount(OsType os)
        {
            return mViruses[os].Count;
        }

        void AnimateVirusesToNewPosition(OsType os, bool ignoreLast = false)
        {
            // With ignoreLast the last virus keeps its current motion, as AddVirus needs.
            int count = ignoreLast ? (VirusCount(os) - 1) : VirusCount(os);
            for (int i = 0; i < count; i++)
            {
                mViruses[os][i].AnimateTo(VirusPosition(i, os), AnimationTime);
            }
        }

        Vector3 VirusPosition(int position, OsType os)
        {
            return VirusPosition(position, VirusCount(os), os);
        }

        Vector3 VirusPosition(int position, int virusCount, OsType os)
        {
            Vector3 osPos;

            // Each OS tower is offset along Z (0, 3, 6) so the three stand side by side.
            switch (os)
            {
                case OsType.Windows:
                    osPos = new Vector3(0f, 0f, 0f);
                    break;
                case OsType.Linux:
                    osPos = new Vector3(0f, 0f, 3f);
                    break;
                default:
                    //is Apple
                    osPos = new Vector3(0f, 0f, 6f);
                    break;
            }

            var level = position / VirusPerTower;
            // Y is 2 * (viruses from this index to the end of its level) - 1, so lower indices
            // stack higher. Example with 13 viruses: index 2 is level 0, stackHeight 10 - 2 = 8, Y
            // = 15; index 11 is level 1, stackHeight 13 - 11 = 2, Y = 3, shifted 3 along X.
            var stackHeight = (level + 1)*VirusPerTower > virusCount ? (virusCount - position) : (level + 1)*VirusPerTower - position;
            var levelVector = new Vector3(3f, 0f, 0f);

            // The frame's 2D position supplies the ground X and Z of the tower base.
            return new Vector3(mFrame.Position2D.X, stackHeight * 2 - 1, mFrame.Position2D.Y) + level * levelVector + osPos;
        }
    }
}
