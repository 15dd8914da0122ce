/*
 * Finds routes on a background thread and answers reachability questions between game nodes.
 * Callers queue a request with AddTask; the worker thread takes requests in arrival order, runs a
 * weighted A* search over the screen's arc graph, raises the cost of the arcs the route uses and
 * posts the task to a result list, which GetResult drains per virus. Three ReaderWriterLockSlim
 * instances guard the task list, the result list and the work phase, and SetPathfinderState holds
 * the work lock to pause the worker. The static PathExists runs a separate search over Node
 * connections, either for owner-restricted reachability or to find a node with spare connections.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Hackwork.Screens;

namespace Hackwork.GameObjects
{
    /// <summary>
    /// A search entry over arcs: ArcId is the arc's index, Coords the point reached, and
    /// PredecessorOffset the index of this arc among its predecessor's adjacent arcs.
    /// </summary>
    class RouteNode : IComparable<RouteNode>
    {
        private float mTentativeCost;

        private float mHeuristic;

        private int mArcId;

        private RouteNode mPredecessor;

        private Vector2 mCoords;

        private int mPredecessorOffset;

        public float TentativeCost
        {
            get { return mTentativeCost; }
            set { mTentativeCost = value; }
        }

        private float Heuristic
        {
            get { return mHeuristic; }
        }

        public int ArcId
        {
            get { return mArcId; }
            set { mArcId = value; }
        }

        public RouteNode Predecessor
        {
            get { return mPredecessor; }
            set { mPredecessor = value; }
        }

        public Vector2 Coords
        {
            get { return mCoords; }
            set { mCoords = value; }
        }

        public int PredecessorOffset
        {
            get { return mPredecessorOffset; }
            set { mPredecessorOffset = value; }
        }

        public RouteNode()
        {
        }

        public RouteNode(float tentativeCost, float heuristic, int arcId, RouteNode predecessor, int predecessorOffset, Vector2 coords)
        {
            mTentativeCost = tentativeCost;
            mHeuristic = heuristic;
            mArcId = arcId;
            mPredecessor = predecessor;
            mPredecessorOffset = predecessorOffset;
            mCoords = coords;
        }

        /// <summary>
        /// Orders entries by estimated total cost (tentative cost plus heuristic), so the cheaper
        /// estimate sorts first; for example 3 + 4 sorts before 2 + 6.
        /// </summary>
        public int CompareTo(RouteNode r)
        {
            if (TentativeCost + Heuristic < r.TentativeCost + r.Heuristic)
                return -1;
            if (TentativeCost + Heuristic > r.TentativeCost + r.Heuristic)
                return 1;
            return 0;
        }
    }


    /// <summary>
    /// Search entry for PathExists: mCost is the path cost so far and mHeuristic the estimate to
    /// the goal, which is zero in connectivity mode.
    /// </summary>
    class RouteGameNode : IComparable<RouteGameNode>
    {
        public Node mNode;

        public float mCost;

        private float mHeuristic;

        public RouteGameNode()
        {
        }

        public RouteGameNode(Node n, float cost, float heuristic)
        {
            mNode = n;
            mCost = cost;
            mHeuristic = heuristic;
        }

        public int CompareTo(RouteGameNode other)
        {
            if (mCost + mHeuristic < other.mCost + other.mHeuristic)
                return -1;
            if ((mCost + mHeuristic).Equals(other.mCost + other.mHeuristic))
                return 0;
            return 1;
        }
    }

    /// <summary>
    /// One queued route request. The worker fills Result, which is null when no route was found.
    /// </summary>
    [System.Serializable]
    class PathFinderTask
    {
        public PathFinderTask(Vector2 from, Vector2 to, Virus v, float costIncrease)
        {
            From = from;
            To = to;
            Virus = v;
            CostIncrease = costIncrease;
        }

        public Vector2 From { get; private set; }
        public Vector2 To { get; private set; }
        public Virus Virus { get; private set; }
        public float CostIncrease { get; private set; }
        public List<Vector3> Result { get; set; }
    }

    [System.Serializable]
    public class PathFinder
    {
        private GameScreen mScreen;
        [NonSerialized()]
        private Thread mThread;
        /// <summary>
        /// Pending requests, consumed from the front by the worker thread and guarded by mTaskLock.
        /// </summary>
        private List<PathFinderTask> mTasks;
        /// <summary>
        /// Finished tasks waiting for GetResult, guarded by mResultLock.
        /// </summary>
        private List<PathFinderTask> mResults;
        [NonSerialized()]
        private ReaderWriterLockSlim mTaskLock;
        [NonSerialized()]
        private ReaderWriterLockSlim mResultLock;
        /// <summary>
        /// The worker holds this lock for a whole task, and SetPathfinderState(false) holds it to
        /// pause the worker, so each side blocks the other.
        /// </summary>
        [NonSerialized()]
        private ReaderWriterLockSlim mDoWorkLock;

        /// <summary>
        /// Checked only at the top of the worker loop, so a task already in progress finishes
        /// first.
        /// </summary>
        private bool mStopThread;
        public PathFinder(GameScreen s)
        {
            mScreen = s;
            mTasks = new List<PathFinderTask>();
            mResults = new List<PathFinderTask>();
            mTaskLock = new ReaderWriterLockSlim();
            mResultLock = new ReaderWriterLockSlim();
            mDoWorkLock = new ReaderWriterLockSlim();
            // The worker starts as soon as the object is built and keeps polling until
            // ExitPathFinder is called.
            mThread = new Thread(PathFinderThread);
            mThread.Start();
        }

        public void ExitPathFinder()
        {
            mStopThread = true;
        }

        /// <summary>
        /// False acquires the work lock, so the worker blocks before its next task; true releases
        /// it again. ReaderWriterLockSlim throws when a lock the calling thread does not hold is
        /// exited, so calls must alternate, starting with false, on the same thread.
        /// </summary>
        public void SetPathfinderState(bool active)
        {
            if (active)
                mDoWorkLock.ExitWriteLock();
            else
                mDoWorkLock.EnterWriteLock();
        }

        public void AddTask(Vector2 from, Vector2 to, Virus v, float costIncrease = 1.0f)
        {
            mTaskLock.EnterWriteLock();
            mTasks.Add(new PathFinderTask(from,  to, v, costIncrease));
            mTaskLock.ExitWriteLock();
        }

        /// <summary>
        /// Returns the first finished route whose task references v, and removes it. Returns an
        /// empty list if nothing is ready yet, and null if the search found no route. It takes the
        /// write lock because it removes entries.
        /// </summary>
        public List<Vector3> GetResult(Virus v)
        {
            mResultLock.EnterWriteLock();
            List<Vector3> result = new List<Vector3>();
            for(int i = 0; i < mResults.Count; i++)
                if (ReferenceEquals(mResults[i].Virus, v))
                {
                    result = mResults[i].Result;
                    mResults.RemoveAt(i);
                    break;
                }
            mResultLock.ExitWriteLock();
            return result;
        }

        private void PathFinderThread()
        {
            while (true)
            {
                if (mStopThread)
                    break;
                // The work lock is taken before the task lock and released after it, and the idle
                // path keeps the same order.
                mDoWorkLock.EnterWriteLock();
                mTaskLock.EnterWriteLock();
                if (mTasks.Count == 0)
                {
                    mTaskLock.ExitWriteLock();
                    mDoWorkLock.ExitWriteLock();
                    Thread.Sleep(20);
                    continue;
                }
                // Tasks are handled first in, first out.
                PathFinderTask pft = mTasks[0];
                mTasks.RemoveAt(0);
                // The task lock is released before the search, so AddTask is not blocked during
                // long searches.
                mTaskLock.ExitWriteLock();

                pft.Result = ComputeShortestPath(pft.From, pft.To, pft.CostIncrease);

                mResultLock.EnterWriteLock();
                mResults.Add(pft);
                mResultLock.ExitWriteLock();
                mDoWorkLock.ExitWriteLock();
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Searches backward from the target, so following predecessors from the terminal node
        /// yields the points in walking order, from start to target. Both ends are truncated to
        /// integers to look up their arcs, and the method returns null when either end has no arc
        /// or no route exists. It must run with mDoWorkLock held, because it releases and retakes
        /// that lock.
        /// </summary>
        private List<Vector3> ComputeShortestPath(Vector2 from, Vector2 to, float costIncrease)
        {
            // Indexed by arc id; an arc is marked both when it is popped and when it is expanded
            // as a neighbour.
            bool[] touched = new bool[mScreen.Graph.GetNumberOfArcs()];
            PriorityQueue<RouteNode> q = new PriorityQueue<RouteNode>();
            List<int> idsFrom = mScreen.Graph.GetAdjacenctArcs((int)from.X, (int)from.Y);
            List<int> idsTo = mScreen.Graph.GetAdjacenctArcs((int)to.X, (int)to.Y);
            if (idsFrom.Count == 0 || idsTo.Count == 0)
                return null;
            // The seed uses the plain distance as its heuristic, while expanded entries use a
            // five-times weighted one.
            RouteNode seed = new RouteNode(0.0f, Vector2.Distance(from, to), idsTo[0], null, 0, to);
            q.Insert(seed);
            RouteNode terminalNode = null;
            int predecessorOffset = 0;
            List<Vector3> res = new List<Vector3>();

            while (true)
            {
                if (q.Count == 0)
                    break;
                RouteNode actualNode = q.GetMin();
                q.DeleteMin();
 
                if (touched[actualNode.ArcId])
                    continue;
                touched[actualNode.ArcId] = true;

                // Only the first arc adjacent to the start point counts as the goal.
                if (actualNode.ArcId == idsFrom[0])
                {
                    terminalNode = actualNode;
                    break;
                }

                List<int> offsets = mScreen.Graph.GetAdjacenctArcs(actualNode.ArcId);
                // A popped arc with no adjacent arcs ends the whole search with null, not just
                // this branch.
                if (offsets.Count == 0)
                    return null;

                int offsetIndex = 0;
                foreach (int i in offsets)
                {
                    // Touched arcs are skipped, except the popped arc itself, which was marked
                    // just above.
                    if (touched[i] && i != actualNode.ArcId)
                        continue;
                    touched[i] = true;
                    HalfSeg h = mScreen.Graph.GetArc(i);
                    // The distance to the start is weighted five times, which favours nearness to
                    // the start over low cost, so the route found need not be the cheapest.
                    float heuristic = Vector2.Distance(h.Heading, from) * 5.0f;
                    // The new entry stands for the arc's heading point through that point's first
                    // adjacent arc; -1 means the point has none, and the entry is dropped, though
                    // offsetIndex still advances.
                    int newArcId = mScreen.Graph.GetFirstAdjacentArc((int)h.Heading.X, (int)h.Heading.Y);
                    // PredecessorOffset stores offsetIndex, the position of this arc among the
                    // popped node's non-skipped arcs, which is used later to address the arc when
                    // raising costs.
                    RouteNode routeNode = new RouteNode(actualNode.TentativeCost + h.Cost, heuristic, newArcId, actualNode, offsetIndex, h.Heading);
                    if(newArcId != -1)
                        q.Insert(routeNode);
                    offsetIndex++;   
                }
            }
                        
            if (terminalNode == null)
                return null;

            // The work lock is released briefly between the search and the cost update, so a
            // waiting SetPathfinderState(false) can pause the worker here.
            mDoWorkLock.ExitWriteLock();
            Thread.Sleep(1);
            mDoWorkLock.EnterWriteLock();
           
            bool isFirstPoint = true;
            while (terminalNode != null)
            {
                // The Z of each point is the cost of the leg to the next point in walking order:
                // this node's cost minus its predecessor's, so costs of 7 and 3 give 4. The target
                // point has no predecessor and keeps its own cost, which is 0.
                float costDiff = terminalNode.TentativeCost;
                if (terminalNode.Predecessor != null)
                    costDiff = terminalNode.TentativeCost - terminalNode.Predecessor.TentativeCost;
                res.Add(new Vector3(terminalNode.Coords, costDiff));
                // Raises the cost of the arc between this node and the point added before it,
                // addressed as ArcId plus the offset saved from that previous node. The start
                // point has no such arc, so it is skipped. Higher costs steer later routes onto
                // other arcs.
                if (isFirstPoint == false)
                    mScreen.Graph.IncreaseCostWithoutColor(terminalNode.ArcId + predecessorOffset, costIncrease);

                predecessorOffset = terminalNode.PredecessorOffset;
                isFirstPoint = false;
                terminalNode = terminalNode.Predecessor;
            }
            return res;
        }

        /// <summary>
        /// In Normal mode this is A* from n1 that returns true once n2 is popped or seen as a
        /// neighbour; n2 counts even when its owner does not match. Other neighbours are entered
        /// only if requiredOwner is -2 or equals their Owner. In ConnectivityCheck mode the
        /// heuristic is zero and each hop costs 1, n2 is never a goal, and the method returns true
        /// at the first unvisited, matching neighbour other than n1 and n2 that has fewer
        /// ConnectedNodes than its Connectivity. It returns false when the open queue runs empty.
        /// </summary>
        public static bool PathExists(Node n1, Node n2, int requiredOwner, PathFinderMode mode = PathFinderMode.Normal)
        {
            PriorityQueue<RouteGameNode> open = new PriorityQueue<RouteGameNode>();
            if (mode == PathFinderMode.Normal)
                open.Insert(new RouteGameNode(n1, 0.0f, Vector2.Distance(n1.Position, n2.Position)));
            else
                open.Insert(new RouteGameNode(n1, 0.0f, 0.0f));
            SortedSet<Node> closed = new SortedSet<Node>();
            // In Normal mode the method returns before any search when both arguments are the same
            // object.
            if (mode == PathFinderMode.Normal && ReferenceEquals(n1, n2))
                return true;
            while (open.Count != 0)
            {
                RouteGameNode node = open.GetMin();
                open.DeleteMin();
                if (mode == PathFinderMode.Normal && ReferenceEquals(node.mNode, n2))
                    return true;
                // A node can be queued more than once, but only its first pop expands it.
                if(closed.Contains(node.mNode) == false)
                {
                    closed.Add(node.mNode);
                    for(int i = 0; i < node.mNode.ConnectedNodes.Count; i++)
                    {
                        Node n = node.mNode.ConnectedNodes[i];
                        if (mode == PathFinderMode.Normal && ReferenceEquals(n, n2))
                            return true;
                        if (requiredOwner == -2 || n.Owner == requiredOwner)
                        {
                            if (closed.Contains(n) == false)
                            {
                                if (mode == PathFinderMode.ConnectivityCheck && n.ConnectedNodes.Count < n.Connectivity && ReferenceEquals(n, n1) == false && ReferenceEquals(n, n2) == false)
                                    return true;
                                if (mode == PathFinderMode.Normal)
                                    open.Insert(new RouteGameNode(n, node.mCost + Vector2.Distance(node.mNode.Position, n.Position), Vector2.Distance(n.Position, n2.Position)));
                                else
                                    open.Insert(new RouteGameNode(n, node.mCost + 1.0f, 0.0f));
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Locks and thread are not serialized, so this must run after deserialization, before any
        /// AddTask, to recreate them and restart the worker.
        /// </summary>
        public void Unserialized()
        {
            mTaskLock = new ReaderWriterLockSlim();
            mResultLock = new ReaderWriterLockSlim();
            mDoWorkLock = new ReaderWriterLockSlim();
            mThread = new Thread(PathFinderThread);
            mThread.Start();
        }
    }
}
