/*
 * Drives one computer opponent: on a timer it updates its lists of owned and attacked nodes, then
 * attacks a node that borders its territory. Update checks the timer and that the AI still holds a
 * base, drops finished backup groups, and then calls DoAiAction. DoAiAction scores nodes with
 * GetSuitableNodes and tries them best first through AttackNode. AttackNode either sends viruses
 * from adjacent owned nodes or falls back to RequestBackup, which draws viruses from a more
 * distant owned node. Scoring also fills the virus totals, which together with mBackupViruses
 * decide whether the AI waits or forces an attack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Wintellect.PowerCollections;
using Hackwork;
using Hackwork.Screens;

namespace Hackwork.GameObjects
{
    /// <summary>
    /// One instance per computer player; mPlayerNumber is compared with Node.Owner throughout, and
    /// an Owner of -1 counts as neutral, not hostile.
    /// </summary>
    [Serializable()]
    public class Ai
    {
        /// <summary>
        /// Keyed by an AI-owned node next to an attack target, holding the viruses RequestBackup
        /// sent toward it; while any key borders the current target, DoAiAction waits instead of
        /// trying weaker targets.
        /// </summary>
        System.Collections.Generic.Dictionary<Node, List<Virus>> mBackupViruses;
        bool AiEnabled
        {
            get;
            set;
        }
        GameScreen mGameScreen;
        /// <summary>
        /// The AI's own view of its territory, which can lag the map; Update adds captured targets
        /// and drops nodes whose Owner changed.
        /// </summary>
        List<Node> mOwnedNodes;
        /// <summary>
        /// Targets already attacked: they are scored 30 lower and are moved into mOwnedNodes once
        /// their Owner becomes this player.
        /// </summary>
        List<Node> mAttackedNodes;
        List<Node> mPlayerBases;
        int mPlayerNumber;
        /// <summary>
        /// Milliseconds that must build up in mAccumulatedTime before an action runs.
        /// </summary>
        double mTimeActivity;
        double mAccumulatedTime;
        AiLevel mLevel;
        public AiLevel Level
        {
            get { return mLevel; }
        }
        public Ai(GameScreen gs, AiLevel level, int aiPlayerNumber)
        {
            mGameScreen = gs;
            mOwnedNodes = new List<Node>();
            mAttackedNodes = new List<Node>();
            mPlayerNumber = aiPlayerNumber;
            
            mBackupViruses = new Dictionary<Node, List<Virus>>();
            
            int levelInt = (int)level;
            // The delay between actions in milliseconds grows with the level value and is
            // offset by 20 ms per player number, so opponents of equal level do not act on the
            // same frame.
            mTimeActivity = levelInt * 5000 + aiPlayerNumber * 20;
            AiEnabled = true;
            if(level == AiLevel.AiStupid)
            {
                mTimeActivity = 60000.0;
            }
            mLevel = level;
        }
        public void AddOwnedNode(Node n)
        {
            mOwnedNodes.Add(n);
        }
        public List<Node> OwnedNodes
        {
            get { return mOwnedNodes; }
        }
        public List<Node> PlayerBases
        {
            get
            {
                return mPlayerBases;
            }
            set
            {
                mPlayerBases = value;
                // Assumes the list has an entry at index mPlayerNumber; this AI's own base is
                // always added as an owned node.
                mOwnedNodes.Add(mPlayerBases[mPlayerNumber]);
            }
        }
        /// <summary>
        /// Each owned node adds every non-owned neighbour it has, so one target can appear several
        /// times with different scores; the loop returns after the first successful attack or
        /// backup request.
        /// </summary>
        private void DoAiAction()
        {
            List<Pair<Node, float>> npairs = GetSuitableNodes();
            if(npairs.Count == 0)
            {
                return;
            }
            
            npairs.Sort(delegate(Pair<Node, float> p1, Pair<Node, float> p2)
            {
                //Multiplying by -1 to sort descending
                return p1.Second.CompareTo(p2.Second) * -1;
            });
            while(npairs.Count > 0)
            {
                Node n = npairs[0].First;
                if (AttackNode(n))
                {
                    return;
                }
                // A pending backup next to this target means reinforcements are on the way, so the
                // AI stops for this tick rather than moving on to lower-scored targets.
                foreach (KeyValuePair<Node, List<Virus>> p in mBackupViruses)
                {
                    if (n.ConnectedNodes.Contains(p.Key))
                    {
                        return;
                    }
                }
                // Production equals produced when every owned node has reached MaxProduction, and
                // the viruses at nodes equal that count; with nothing left to build, the top
                // target is attacked regardless of its chance.
                if (mTotalVirusProduction - mTotalVirusesProduced == 0 && mTotalVirusesAtNodes == mTotalVirusesProduced)
                {
                    //force attack
                    AttackNode(npairs[0].First, true);
                    return;
                }
                npairs.RemoveAt(0);
            }
        }
        
        /// <summary>
        /// Totals over mOwnedNodes, reset and rebuilt by each GetSuitableNodes call and read only
        /// by the force-attack test in DoAiAction.
        /// </summary>
        int mTotalVirusProduction;
        
        int mTotalVirusesProduced;

        int mTotalVirusesAtNodes;

        
        
        /// <summary>
        /// Example with more than three owned nodes: a target 40% of the map diagonal from the
        /// origin and 20% from the first owned node scores 30 + 24 = 54; as an enemy server it
        /// gains 5 + 20, with two AI neighbours 10 more, and a takeover chance of 2.0 adds 40,
        /// giving 129.
        /// </summary>
        private List<Pair<Node, float>> GetSuitableNodes()
        {
            List<Pair<Node, float>> ratedNodes = new List<Pair<Node, float>>();
            float mapDiagonal;
            float rating;

            mTotalVirusProduction = 0;
            mTotalVirusesAtNodes = 0;
            mTotalVirusesProduced = 0;

            foreach (Node owned in mOwnedNodes)
            {
                mTotalVirusesProduced += owned.AlreadyProduced;
                mTotalVirusesAtNodes += owned.TotalVirusCount;
                mTotalVirusProduction += owned.MaxProduction;
                foreach(Node n in owned.ConnectedNodes)
                {
                    if(n.Owner != mPlayerNumber)
                    {
                        mapDiagonal = Vector2.Distance(
                            new Vector2(mGameScreen.Graph.XMin, mGameScreen.Graph.YMin),
                            new Vector2(mGameScreen.Graph.XMax, mGameScreen.Graph.YMax));
                        
                        // Nodes nearer the point (0,0) are weighted up to 50 points, nodes nearer
                        // mOwnedNodes[0] up to 30; both shrink linearly to 0 at a full map
                        // diagonal away.
                        rating = ((1 - Vector2.Distance(new Vector2(0, 0), n.Position) / mapDiagonal) * 50);
                        rating += ((1 - Vector2.Distance(mOwnedNodes[0].Position, n.Position) / mapDiagonal) * 30);
                        if(n.Type == NodeType.Server)
                        {
                            rating += 5;
                        }
                        else if (n.Type == NodeType.Desktop)
                        {
                            ++rating;
                        }
                        if(n.Owner != mPlayerNumber && n.Owner != -1)
                        {
                            rating += 20;
                        }
                        if(mAttackedNodes.Contains(n))
                        {
                            rating -= 30;
                        }
                        // The owned node this neighbour was reached from is counted here too, so
                        // every entry gets at least +5.
                        foreach(Node nn in n.ConnectedNodes)
                        {
                            if(nn.Owner == mPlayerNumber)
                            {
                                rating += 5;
                            }
                        }
                        // With three or fewer owned nodes, every positional bonus is discarded and
                        // only the raw takeover chance is used.
                        if (mOwnedNodes.Count <= 3)
                        {
                            rating = ComputeTakeoverChance(n);
                        }
                        else
                        {
                            rating += ComputeTakeoverChance(n) * 20;
                        }

                        ratedNodes.Add(new Pair<Node,float>(n, rating));
                    }
                }
            }
            return ratedNodes;
        }
        /// <summary>
        /// The combined virus count of the AI-owned neighbours, divided by the target's own count,
        /// minus CpuPerformance / 10000. Example: neighbours holding 30 and 15 against 20 give
        /// 2.25, and CpuPerformance 5000 lowers that to 1.75. Float division by a zero count gives
        /// infinity if the neighbours hold viruses, or NaN if they hold none, and NaN fails the 1.5
        /// test.
        /// </summary>
        private float ComputeTakeoverChance(Node n)
        {
            int nodeVirusCount = n.TotalVirusCount;
            int sum = 0;
            for (int i = 0; i < n.ConnectedNodes.Count; ++i)
            {
                Node c = n.ConnectedNodes[i];
                if (c.Owner == mPlayerNumber)
                {
                    sum += c.TotalVirusCount;
                }
            }
            float takeoverChance = (float)sum / (float)nodeVirusCount;
            takeoverChance -= n.CpuPerformance / 10000.0f;
            return takeoverChance;
        }
        /// <summary>
        /// Bases are read from mGameScreen.PlayerBases; the base counts as threatened only when it
        /// is the AI's last one and a node owned by another player touches it.
        /// </summary>
        private bool AttackNode(Node best, bool forceAttack = false)
        {
            //is player isolated?
            List<Node> playerBases = new List<Node>();
            foreach (Node b in mGameScreen.PlayerBases)
            {
                if (b.Owner == mPlayerNumber)
                {
                    playerBases.Add(b);
                }
            }
            bool baseThreatened = false;
            if (playerBases.Count == 1)
            {
                foreach (Node n in playerBases[0].ConnectedNodes)
                {
                    if (n.Owner != -1 && n.Owner != mPlayerNumber)
                    {
                        baseThreatened = true;
                    }
                }
            }
            float chance = ComputeTakeoverChance(best);
            // Above 1.5, every AI-owned neighbour commits its viruses at once; otherwise it
            // returns what RequestBackup returns, so false means no backup source either.
            if (chance > 1.5 || forceAttack)
            {
                if (!mAttackedNodes.Contains(best))
                {
                    mAttackedNodes.Add(best);
                }
                for (int i = 0; i < best.ConnectedNodes.Count; ++i)
                {
                    if (best.ConnectedNodes[i].Owner == mPlayerNumber)
                    {
                        Node c = best.ConnectedNodes[i];
                        c.SelectVirusPercentage(1.0f);
                        // The 0.5 replaces the 1.0 chosen above for every attacking neighbour, not
                        // only the base, keeping half the forces home while the last base is
                        // threatened.
                        if (playerBases.Count == 1)
                        {
                            if (baseThreatened)
                            {
                                c.SelectVirusPercentage(0.5f);
                            }
                        }
                        best.SendViruses(c);
                    }
                }
                return true;
            }
            else
            {
                return RequestBackup(best);
            }

        }
        /// <summary>
        /// Candidates must hold viruses, must not already touch the target, and need a path to it
        /// for this player. The lowest score of distance / 3 minus viruses / 2 wins: 300 units away
        /// with 40 viruses scores 80, so a node 150 away with 10 viruses, scoring 45, is picked.
        /// </summary>
        private bool RequestBackup(Node toAttack)
        {
            Node bestNode = null;
            float minRating = 999999;
            for (int i = 0; i < mOwnedNodes.Count; ++i)
            {
                Node owned = mOwnedNodes[i];
                if (owned.TotalVirusCount != 0 && !toAttack.ConnectedNodes.Contains(owned) &&
                    PathFinder.PathExists(owned, toAttack, mPlayerNumber, PathFinderMode.Normal))
                {       
                    float rating = 0;
                    rating += Vector2.Distance(toAttack.Position, owned.Position) / 3.0f;
                    rating -= owned.TotalVirusCount / 2.0f;
                    if (rating < minRating)
                    {
                        minRating = rating;
                        bestNode = owned;
                    }
                }
            }

            if (bestNode == null)
            {
                return false;
            }
            
            bestNode.SelectVirusPercentage(1.0f);
            // Only the first AI-owned neighbour of the target receives the backup; its returned
            // viruses are recorded so DoAiAction and Update can track them.
            for (int i = 0; i < toAttack.ConnectedNodes.Count; ++i)
            {
                if (toAttack.ConnectedNodes[i].Owner == mPlayerNumber)
                {
                    Node c = toAttack.ConnectedNodes[i];
                    List<Virus> viruses = c.SendViruses(bestNode);
                    foreach (Virus v in viruses)
                    {
                        if (!mBackupViruses.ContainsKey(c))
                        {
                            mBackupViruses.Add(c, new List<Virus>());
                        }
                        mBackupViruses[c].Add(v);
                    }
                    break;
                }
            }
            return true;

        }

        /// <summary>
        /// At levels other than AiStupid, PlayerBases must be set before this runs, and the AI goes
        /// idle once it holds no base.
        /// </summary>
        public void Update()
        {
            if (mLevel != AiLevel.AiStupid)
            {
                bool playerAlive = false;
                for(int i = 0; i < mPlayerBases.Count; ++i)
                {
                    if(mPlayerBases[i].Owner == mPlayerNumber)
                    {
                        playerAlive = true;
                    }
                }
                if (!playerAlive || !AiEnabled)
                {
                    return;
                }
            }

            mAccumulatedTime += mGameScreen.PassedTime.TotalMilliseconds;
            bool update = mAccumulatedTime > mTimeActivity;
            
            if(!update)
            {
                return;
            }
            // Resetting to the same offset that was added to mTimeActivity keeps later intervals
            // at level × 5000 ms; a level-2 AI as player 1 first acts after 10020 ms, then every
            // 10000 ms.
            mAccumulatedTime = mPlayerNumber * 20;
            // Emptied keys are collected first because a Dictionary cannot be changed while it is
            // being enumerated.
            List<Node> remove = new List<Node>();
            foreach (KeyValuePair<Node, List<Virus>> p in mBackupViruses)
            {
                for (int i = 0; i < p.Value.Count; ++i)
                {
                    if (p.Value[i].Destination == null || p.Value[i].IsDead)
                    {
                        p.Value.RemoveAt(i);
                        --i;
                    }
                }
                if (p.Value.Count == 0)
                {
                    remove.Add(p.Key);
                }
            }
            foreach (Node n in remove)
            {
                mBackupViruses.Remove(n);
            }
            // Each RemoveAt is followed by --i so that the element shifted into slot i is not
            // skipped.
            for (int i = 0; i < mAttackedNodes.Count; ++i)
            {
                if (mAttackedNodes[i].Owner == mPlayerNumber)
                {
                    if(!mOwnedNodes.Contains(mAttackedNodes[i]))
                    {
                        mOwnedNodes.Add(mAttackedNodes[i]);
                    }
                    mAttackedNodes.RemoveAt(i);
                    --i;
                }
            }
            for (int i = 0; i < mOwnedNodes.Count; ++i)
            {
                if (mOwnedNodes[i].Owner != mPlayerNumber)
                {
                    mOwnedNodes.RemoveAt(i);
                    --i;
                }
            }
            DoAiAction();
        }
        public void Unserialized(Hackwork h)
        {
        }
    }
}
