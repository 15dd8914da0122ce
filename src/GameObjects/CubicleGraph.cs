using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Hackwork.Screens;
using Wintellect.PowerCollections;

namespace Hackwork.GameObjects
{
    /// <summary>
    /// The game world: the nodes and the roads between them. Roads are chains of unit-length,
    /// axis-parallel half-segments between integer grid points, each stored twice, once per
    /// direction. All half-segments live in one bag ordered by start point, so the arcs that start
    /// at one point lie side by side, and an arc's number is its index in the bag. Inserting a road
    /// shifts the numbers behind it, so the graph changes only inside Update, while the path
    /// finder's thread is paused.
    /// </summary>
    [Serializable]
    public class CubicleGraph : Entity
    {
        /// <summary>
        /// Cost and colour of a road nobody travels. Traffic raises both, and Update lets them
        /// settle back to it.
        /// </summary>
        private const float BaseCost = 1f;

        /// <summary>
        /// No new node stands closer than this to another node.
        /// </summary>
        private const float NodeClearance = 40f;

        /// <summary>
        /// A new neighbour is placed at a random distance between these two from its node.
        /// </summary>
        private const float MinLinkLength = 45f;
        private const float MaxLinkLength = 65f;

        /// <summary>
        /// An existing node with room is joined only when it is at most this far away.
        /// </summary>
        private const float LinkReach = 80f;

        /// <summary>
        /// Random spots tried around a node before a new neighbour is given up.
        /// </summary>
        private const int PlacementTries = 100;

        /// <summary>
        /// Every SettleInterval milliseconds of game time each raised cost and colour keeps only
        /// SettleShare of its excess over BaseCost.
        /// </summary>
        private const double SettleInterval = 500;
        private const float SettleShare = 0.8f;

        private static readonly Random sRandom = new Random();

        /// <summary>
        /// All arcs, shared with the vertex buffer manager that draws them.
        /// </summary>
        private OrderedBag<HalfSeg> mSegments;

        private VertexBufferManager mVertexBufferManager;

        private List<Node> mNodes;

        private float mXMin, mXMax, mYMin, mYMax;

        private double mSettleTime;

        public CubicleGraph(Hackwork h, GameScreen s)
            : base(h, s)
        {
            mSegments = new OrderedBag<HalfSeg>();
            mVertexBufferManager = new VertexBufferManager(mSegments, h, s);
            mNodes = new List<Node>();
        }

        /// <summary>
        /// The world's extent: the smallest and largest coordinates of all nodes and roads.
        /// </summary>
        public float XMin
        {
            get { return mXMin; }
        }

        public float XMax
        {
            get { return mXMax; }
        }

        public float YMin
        {
            get { return mYMin; }
        }

        public float YMax
        {
            get { return mYMax; }
        }

        /// <summary>
        /// Creates player 0's base, or AI player n's, on the grid point nearest the position, with
        /// roads to its first neighbours. The base stands there even when an earlier base's
        /// neighbour is closer than NodeClearance, which happens on a small ring with many players.
        /// </summary>
        public Node AddInitialNode(int player, Vector2 position)
        {
            Vector2 p = Round(position);
            Node n = player == 0 ? Node.CreateBaseNode(Hackwork, Screen, p) : Node.CreateAiBase(Hackwork, Screen, p, player);
            AddNode(n);
            CreateSurroundingNodes(n);
            return n;
        }

        /// <summary>
        /// Fills n's free connections. Each goes first to the nearest node with room within
        /// LinkReach that n cannot reach yet, so growing areas join when they meet; else to a new
        /// node placed around n; else, when there is no clear spot, to the nearest node with room
        /// within LinkReach. A connection with none of these stays free.
        /// </summary>
        public void CreateSurroundingNodes(Node n)
        {
            while (n.ConnectedNodes.Count < n.Connectivity)
            {
                Node neighbour = NearestNodeWithRoom(n, true);
                if (neighbour == null)
                    neighbour = CreateNodeAround(n);
                if (neighbour == null)
                    neighbour = NearestNodeWithRoom(n, false);
                if (neighbour == null)
                    return;
                CreateCubiclePathBetween(n, neighbour);
            }
        }

        /// <summary>
        /// Creates a chain of new nodes joined by roads from 'from' to from.Position + offset and
        /// returns the last one, which stands at that point. spacing is the spacing of the chain as a
        /// share of MaxLinkLength: the offset is cut into equal steps of at most spacing * MaxLinkLength,
        /// so the tutorials' 0.9 gives a slightly denser chain than level 3's 1. A chain point too
        /// close to another node is left out and the road runs on to the next one; the last node is
        /// always made.
        /// </summary>
        public Node CreateNodePathTo(Node from, Vector2 offset, float spacing)
        {
            int count = Math.Max(1, (int)Math.Ceiling(offset.Length() / (spacing * MaxLinkLength)));
            Node last = from;
            for (int i = 1; i <= count; i++)
            {
                Vector2 p = Round(from.Position + offset * i / count);
                if (i < count && !IsClear(p))
                    continue;
                Node n = Node.CreateRandomNode(Hackwork, Screen, p);
                AddNode(n);
                CreateCubiclePathBetween(last, n);
                last = n;
            }
            return last;
        }

        /// <summary>
        /// Lays a road between a and b and lists each in the other's ConnectedNodes, unless they
        /// are connected already; then only the road is added. The road bends at a random grid
        /// point beside the middle of the straight line, so a second road between the same nodes
        /// mostly takes another way. Where it runs over an existing road, it shares its arcs.
        /// </summary>
        public void CreateCubiclePathBetween(Node a, Node b)
        {
            if (!a.ConnectedNodes.Contains(b))
            {
                a.ConnectedNodes.Add(b);
                b.ConnectedNodes.Add(a);
            }

            Vector2 line = b.Position - a.Position;
            Vector2 side = new Vector2(-line.Y, line.X);
            // The bend lies up to a quarter of the road's length to either side.
            Vector2 corner = Round((a.Position + b.Position) / 2 + side * (float)(sRandom.NextDouble() - 0.5) * 0.5f);
            LayRoad(a.Position, corner, a, b);
            LayRoad(corner, b.Position, a, b);
        }

        /// <summary>
        /// The node nearest the position and its distance; a null node and float.MaxValue when
        /// there are no nodes.
        /// </summary>
        public Pair<Node, float> GetClosestGameNode(Vector2 position)
        {
            Pair<Node, float> closest = new Pair<Node, float>(null, float.MaxValue);
            foreach (Node n in mNodes)
            {
                float distance = Vector2.Distance(n.Position, position);
                if (distance < closest.Second)
                    closest = new Pair<Node, float>(n, distance);
            }
            return closest;
        }

        /// <summary>
        /// The grid point of the network nearest the position, that is the nearest start point of
        /// an arc.
        /// </summary>
        public Vector2 ClosestArc(Vector2 position)
        {
            Vector2 closest = Vector2.Zero;
            float closestDistance = float.MaxValue;
            foreach (HalfSeg h in mSegments)
            {
                float distance = Vector2.DistanceSquared(h.Coords, position);
                if (distance < closestDistance)
                {
                    closest = h.Coords;
                    closestDistance = distance;
                }
            }
            return closest;
        }

        /// <summary>
        /// The number of the arc from start to end, or -1 when there is none.
        /// </summary>
        public int GetAdjacentArc(Vector2 start, Vector2 end)
        {
            foreach (int i in GetAdjacenctArcs((int)start.X, (int)start.Y))
            {
                if (mSegments[i].Heading == end)
                    return i;
            }
            return -1;
        }

        public HalfSeg GetArc(int arc)
        {
            return mSegments[arc];
        }

        public int GetNumberOfArcs()
        {
            return mSegments.Count;
        }

        /// <summary>
        /// The numbers of the arcs that start at the point, in ascending order; they follow each
        /// other without a gap.
        /// </summary>
        public List<int> GetAdjacenctArcs(int x, int y)
        {
            List<int> arcs = new List<int>();
            int first = GetFirstAdjacentArc(x, y);
            if (first == -1)
                return arcs;
            Vector2 point = mSegments[first].Coords;
            for (int i = first; i < mSegments.Count && mSegments[i].Coords == point; i++)
                arcs.Add(i);
            return arcs;
        }

        /// <summary>
        /// The numbers of the arcs that start where the given arc starts, itself included.
        /// </summary>
        public List<int> GetAdjacenctArcs(int arc)
        {
            Vector2 point = mSegments[arc].Coords;
            return GetAdjacenctArcs((int)point.X, (int)point.Y);
        }

        /// <summary>
        /// The lowest number of the arcs that start at the point, or -1 when none does.
        /// </summary>
        public int GetFirstAdjacentArc(int x, int y)
        {
            return mSegments.IndexOf(new HalfSeg(new Vector2(x, y), new Vector2(x, y), 0, null, null));
        }

        /// <summary>
        /// Raises the colour of the arc and its reverse, not their cost. Called by viruses on every
        /// leg they roll.
        /// </summary>
        public void IncreaseColorWithoutCost(int arc, float amount)
        {
            HalfSeg h = mSegments[arc];
            HalfSeg reverse = Reverse(h);
            h.CostColor += amount;
            reverse.CostColor += amount;
            mVertexBufferManager.SegmentChangedColor(h, reverse);
        }

        /// <summary>
        /// Raises the cost of the arc and its reverse, not their colour. Called from the path
        /// finder's thread, so it changes nothing but the two costs.
        /// </summary>
        public void IncreaseCostWithoutColor(int arc, float amount)
        {
            HalfSeg h = mSegments[arc];
            Reverse(h).Cost += amount;
            h.Cost += amount;
        }

        /// <summary>
        /// Updates the nodes, lets raised costs and colours settle in one colour change batch every
        /// SettleInterval, and hands new roads and colours to the vertex buffers.
        /// </summary>
        public override void Update()
        {
            // Indexed, because a node's update can capture a node and so add new ones.
            for (int i = 0; i < mNodes.Count; i++)
            {
                mNodes[i].Update();
            }

            mSettleTime += Screen.PassedTime.TotalMilliseconds;
            if (mSettleTime > SettleInterval)
            {
                mSettleTime = 0;
                mVertexBufferManager.StartColorChangeBatch();
                foreach (HalfSeg h in mSegments)
                {
                    h.Cost = Settle(h.Cost);
                    if (h.CostColor != BaseCost)
                    {
                        h.CostColor = Settle(h.CostColor);
                        mVertexBufferManager.SingleSegmentChangedColor(h);
                    }
                }
                mVertexBufferManager.EndColorChangeBatch();
            }

            mVertexBufferManager.Update();
        }

        /// <summary>
        /// Draws the roads below the nodes.
        /// </summary>
        public override void Draw()
        {
            Hackwork.GraphicsDevice.BlendState = BlendState.Opaque;
            Hackwork.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            mVertexBufferManager.Draw();

            foreach (Node n in mNodes)
            {
                n.Draw();
            }
        }

        /// <summary>
        /// Lets every node release its name renderer.
        /// </summary>
        public void UnloadContent()
        {
            foreach (Node n in mNodes)
            {
                n.UnloadContent();
            }
        }

        /// <summary>
        /// Restores the game reference, the vertex buffers and the nodes after loading.
        /// </summary>
        public override void Unserialized(Hackwork h)
        {
            base.Unserialized(h);
            mVertexBufferManager.Unserialized(h);
            foreach (Node n in mNodes)
            {
                n.Unserialized(h);
            }
        }

        private static Vector2 Round(Vector2 v)
        {
            return new Vector2((float)Math.Round(v.X), (float)Math.Round(v.Y));
        }

        /// <summary>
        /// Moves the value a step back towards BaseCost; close to it, it lands on it.
        /// </summary>
        private static float Settle(float value)
        {
            float settled = BaseCost + (value - BaseCost) * SettleShare;
            return settled - BaseCost < 0.05f ? BaseCost : settled;
        }

        private void AddNode(Node n)
        {
            // The first node starts the extent; roads only ever run between nodes.
            if (mNodes.Count == 0)
            {
                mXMin = mXMax = n.Position.X;
                mYMin = mYMax = n.Position.Y;
            }
            mNodes.Add(n);
            Extend(n.Position);
        }

        /// <summary>
        /// Widens the world's extent to take in the point.
        /// </summary>
        private void Extend(Vector2 p)
        {
            mXMin = Math.Min(mXMin, p.X);
            mXMax = Math.Max(mXMax, p.X);
            mYMin = Math.Min(mYMin, p.Y);
            mYMax = Math.Max(mYMax, p.Y);
        }

        /// <summary>
        /// Whether a node at p would keep clear of every node.
        /// </summary>
        private bool IsClear(Vector2 p)
        {
            foreach (Node n in mNodes)
            {
                if (Vector2.Distance(n.Position, p) < NodeClearance)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Creates a random node at a clear grid point between MinLinkLength and MaxLinkLength
        /// from n, or returns null when none of the spots tried is clear.
        /// </summary>
        private Node CreateNodeAround(Node n)
        {
            for (int i = 0; i < PlacementTries; i++)
            {
                double angle = sRandom.NextDouble() * 2 * Math.PI;
                float length = MinLinkLength + (float)sRandom.NextDouble() * (MaxLinkLength - MinLinkLength);
                Vector2 p = Round(n.Position + length * new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)));
                if (IsClear(p))
                {
                    Node created = Node.CreateRandomNode(Hackwork, Screen, p);
                    AddNode(created);
                    return created;
                }
            }
            return null;
        }

        /// <summary>
        /// The nearest node within LinkReach of n that still has a free connection and is not n or
        /// one of its neighbours; with otherAreaOnly, only nodes n cannot reach yet count.
        /// </summary>
        private Node NearestNodeWithRoom(Node n, bool otherAreaOnly)
        {
            Node nearest = null;
            float nearestDistance = LinkReach;
            foreach (Node m in mNodes)
            {
                if (m == n || n.ConnectedNodes.Contains(m) || m.ConnectedNodes.Count >= m.Connectivity)
                    continue;
                float distance = Vector2.Distance(n.Position, m.Position);
                if (distance > nearestDistance)
                    continue;
                if (otherAreaOnly && PathFinder.PathExists(n, m, -2))
                    continue;
                nearest = m;
                nearestDistance = distance;
            }
            return nearest;
        }

        /// <summary>
        /// Lays unit half-segments from 'from' to 'to', first along X, then along Y, each with its
        /// reverse. Arcs that exist already are kept as they are.
        /// </summary>
        private void LayRoad(Vector2 from, Vector2 to, Node a, Node b)
        {
            Vector2 p = from;
            while (p != to)
            {
                Vector2 next = p;
                if (p.X != to.X)
                    next.X += Math.Sign(to.X - p.X);
                else
                    next.Y += Math.Sign(to.Y - p.Y);

                if (GetAdjacentArc(p, next) == -1)
                {
                    HalfSeg h = new HalfSeg(p, next, BaseCost, a, b);
                    HalfSeg reverse = new HalfSeg(next, p, BaseCost, a, b);
                    mSegments.Add(h);
                    mSegments.Add(reverse);
                    mVertexBufferManager.SegmentInserted(h, reverse);
                    Extend(p);
                    Extend(next);
                }
                p = next;
            }
        }

        private HalfSeg Reverse(HalfSeg h)
        {
            return mSegments[GetAdjacentArc(h.Heading, h.Coords)];
        }
    }
}
