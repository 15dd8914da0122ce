using System.Collections.Generic;
using System.Linq;
using Hackwork.GameObjects;
using Hackwork.GuiElements;
using Hackwork.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Wintellect.PowerCollections;
using Xunit;

namespace Hackwork.Tests
{
    /// <summary>
    /// The map (CubicleGraph): skirmish and campaign maps, roads, arcs and their lookups.
    /// </summary>
    public class GraphTests
    {
        /// <summary>
        /// Starts a skirmish with that many AIs through the menu, on the largest map (size 250).
        /// </summary>
        static GameScreen StartSkirmish(Hackwork h, int ais)
        {
            TestGame.Click(h, TestGame.Field<Button>(TestGame.Top(h), "mSkirmishButton"));
            Screen setup = TestGame.Top(h);
            for (int i = 1; i < ais; i++)
                TestGame.Click(h, TestGame.Field<Button>(setup, "mAddPlayerBtn"));
            TestGame.Field<Slider>(setup, "mSizeSlider").Value = 100;
            TestGame.Click(h, TestGame.Field<Button>(setup, "mStartGameBtn"), 4);
            return (GameScreen)TestGame.Top(h);
        }

        /// <summary>
        /// Puts the mouse on the node, lets the camera aim its ray there and clicks through the node's handler.
        /// </summary>
        static bool ClickNode(Hackwork h, GameScreen g, Node n, MouseEvent e)
        {
            Vector2 at = g.Camera.SpaceToScreenCoords(new Vector3(n.Position.X, 0, n.Position.Y));
            Mouse.SetPosition((int)at.X, (int)at.Y);
            TestGame.Frames(h, 3);
            return n.ReceiveMouseEvent(e, Mouse.GetState());
        }

        /// <summary>
        /// n and the nodes reachable from it through ConnectedNodes that pass the filter.
        /// </summary>
        static HashSet<Node> Reach(Node n, System.Func<Node, bool> through)
        {
            HashSet<Node> seen = new HashSet<Node> { n };
            Queue<Node> open = new Queue<Node>(seen);
            while (open.Count > 0)
                foreach (Node m in open.Dequeue().ConnectedNodes.Where(m => through(m) && seen.Add(m)))
                    open.Enqueue(m);
            return seen;
        }

        /// <summary>
        /// Every link is listed once on each side, and the extent is the bounds of all nodes and arcs.
        /// </summary>
        static void CheckLinksAndExtent(GameScreen g)
        {
            List<Node> nodes = TestGame.Nodes(g);
            Assert.All(nodes, n => Assert.All(n.ConnectedNodes, m => Assert.Equal(new[] { 1, 1 }, new[] { n.ConnectedNodes.Count(o => o == m), m.ConnectedNodes.Count(o => o == n) })));
            CubicleGraph graph = g.Graph;
            List<Vector2> points = nodes.Select(n => n.Position).Concat(Enumerable.Range(0, graph.GetNumberOfArcs()).Select(i => graph.GetArc(i).Coords)).ToList();
            Assert.Equal(new[] { points.Min(p => p.X), points.Max(p => p.X), points.Min(p => p.Y), points.Max(p => p.Y) },
                new[] { graph.XMin, graph.XMax, graph.YMin, graph.YMax });
        }

        [Fact]
        public void SkirmishBasesStandOnTheRingAndARightClickedNeighbourIsTakenAndGrows()
        {
            using (Hackwork h = TestGame.Start())
            {
                h.GameSettings.mGameSpeedFactor = 10;
                GameScreen g = StartSkirmish(h, 1);
                Assert.All(g.PlayerBases, b => Assert.True(System.Math.Abs(b.Position.Length() - 250) <= 1 && b.ConnectedNodes.Count > 0));
                // The player's base starts with five viruses of each system, an AI's with ten.
                Assert.Equal(new[] { 5, 10 }, g.PlayerBases.Select(b => b.Viruses[OsType.Windows].Count));
                Assert.All(g.PlayerBases, b => Assert.Equal(3 * b.Viruses[OsType.Windows].Count, b.TotalVirusCount));

                Node own = g.PlayerBases[0];
                Node target = own.ConnectedNodes.Where(n => n.ConnectedNodes.Count < n.Connectivity).OrderBy(n => n.TotalVirusCount).First();
                int links = target.ConnectedNodes.Count;
                List<HalfSeg> road = Enumerable.Range(0, g.Graph.GetNumberOfArcs()).Select(g.Graph.GetArc).Where(a => a.Owner2 == target).ToList();
                bool lit = false;
                for (int i = 0; i < 600 && target.Owner != 0; i++)
                {
                    // As a player would, sends the viruses the base has made again: the defenders regrow.
                    if (own.TotalVirusCount >= 3)
                    {
                        Assert.True(ClickNode(h, g, own, MouseEvent.MouseSingleClickLeft));
                        Assert.True(ClickNode(h, g, target, MouseEvent.MouseSingleClickRight));
                        Assert.True(target.AttackingVirusNumber > 0);
                    }
                    h.RunOneFrame();
                    // The road to the target lights up under the viruses rolling along it.
                    lit |= road.Any(a => a.CostColor > 1);
                }
                Assert.True(lit);
                Assert.Equal(0, target.Owner);
                Assert.True(target.ConnectedNodes.Count > links);
            }
        }

        [Theory]
        [InlineData(1, -300, -1, 0)]
        [InlineData(2, -400, 1, 1)]
        [InlineData(3, -600, 1, 10)]
        public void CampaignLevelsBuildTheirMapsNorthOfTheBase(int level, int north, int targetOwner, int enemyNodes)
        {
            using (Hackwork h = TestGame.Start())
            {
                GameScreen g = new GameScreen(h, level, CampaignLang.English);
                h.ScreenManager.AddScreen(g);
                TestGame.Frames(h, 4);
                Node own = g.PlayerBases[0];
                Pair<Node, float> target = g.Graph.GetClosestGameNode(own.Position + new Vector2(0, north));
                Assert.Equal(0f, target.Second);
                Assert.Equal(targetOwner, target.First.Owner);
                Assert.Contains(target.First, Reach(own, n => true));
                Assert.Equal(enemyNodes, TestGame.Nodes(g).Count(n => n.Owner == 1));
                // Level 2's server base gets its roads twice (still one link each); level 3's enemy area is one piece.
                // The match's node counts are the map's, also after the level's own reset of its figures.
                Assert.Equal(TestGame.Nodes(g).Count, g.Gamestats.NodesInGame);
                if (level > 1)
                {
                    Assert.Equal(new[] { own, target.First }, g.PlayerBases);
                    Assert.Equal(new[] { 1, enemyNodes }, g.Gamestats.NodesOwnedByPlayer);
                }
                if (level == 2)
                    Assert.Equal(NodeType.Server, target.First.Type);
                Assert.Equal(enemyNodes, Reach(target.First, n => n.Owner == 1).Count(n => n.Owner == 1));
                CheckLinksAndExtent(g);
            }
        }

        [Fact]
        public void SevenBasesGetAllTheirLinksAndGrownNodesKeepClear()
        {
            using (Hackwork h = TestGame.Start())
            {
                GameScreen g = StartSkirmish(h, 7);
                Assert.All(g.PlayerBases, b => Assert.True(b.ConnectedNodes.Count == b.Connectivity && b.Position == new Vector2((int)b.Position.X, (int)b.Position.Y)));
                // Grow every node as captures do, so the areas meet and join.
                g.PathFinder.SetPathfinderState(false);
                foreach (Node n in TestGame.Nodes(g).ToList())
                    g.Graph.CreateSurroundingNodes(n);
                g.PathFinder.SetPathfinderState(true);
                List<Node> nodes = TestGame.Nodes(g);
                Assert.All(nodes, n => Assert.All(nodes.Where(m => m != n), m => Assert.True(Vector2.Distance(n.Position, m.Position) >= 40)));
                Assert.Contains(g.PlayerBases.Skip(1), Reach(g.PlayerBases[0], n => true).Contains);
                CheckLinksAndExtent(g);
            }
        }

        [Fact]
        public void ArcsAreUnitRoadsBothWaysAndLookupsFindThem()
        {
            using (Hackwork h = TestGame.Start())
            {
                GameScreen g = StartSkirmish(h, 1);
                CubicleGraph graph = g.Graph;
                int count = graph.GetNumberOfArcs();
                for (int i = 0; i < count; i++)
                {
                    HalfSeg a = graph.GetArc(i);
                    int x = (int)a.Coords.X, y = (int)a.Coords.Y;
                    // Integer ends (the heading by its reverse arc) one apart: a unit, axis-parallel step.
                    Assert.Equal(new Vector2(x, y), a.Coords);
                    Assert.Equal(1f, Vector2.Distance(a.Coords, a.Heading));
                    Assert.Equal(i, graph.GetAdjacentArc(a.Coords, a.Heading));
                    Assert.NotEqual(-1, graph.GetAdjacentArc(a.Heading, a.Coords));
                    List<int> at = graph.GetAdjacenctArcs(x, y);
                    Assert.Equal(Enumerable.Range(graph.GetFirstAdjacentArc(x, y), at.Count), at);
                    Assert.All(at, j => Assert.Equal(a.Coords, graph.GetArc(j).Coords));
                    Assert.Equal(at, graph.GetAdjacenctArcs(i));
                }
                Vector2 off = new Vector2(graph.XMax + 1, graph.YMax + 1);
                Assert.Equal(-1, graph.GetFirstAdjacentArc((int)off.X, (int)off.Y));
                Assert.Empty(graph.GetAdjacenctArcs((int)off.X, (int)off.Y));

                // ClosestArc: a point of the network with no arc start nearer; a node is its own closest point.
                foreach (Node n in TestGame.Nodes(g))
                {
                    Assert.Equal(n.Position, graph.ClosestArc(n.Position));
                    Vector2 p = n.Position + new Vector2(7.3f, -11.6f);
                    Vector2 c = graph.ClosestArc(p);
                    Assert.NotEqual(-1, graph.GetFirstAdjacentArc((int)c.X, (int)c.Y));
                    Assert.Equal(Enumerable.Range(0, count).Min(i => Vector2.DistanceSquared(graph.GetArc(i).Coords, p)), Vector2.DistanceSquared(c, p));
                }
            }
        }

        [Fact]
        public void CostAndColourRiseOnBothDirectionsAloneAndSettleBack()
        {
            using (Hackwork h = TestGame.Start())
            {
                GameScreen g = StartSkirmish(h, 1);
                CubicleGraph graph = g.Graph;
                Vector2 at = g.PlayerBasePosition;
                int arc = graph.GetFirstAdjacentArc((int)at.X, (int)at.Y);
                HalfSeg a = graph.GetArc(arc);
                HalfSeg back = graph.GetArc(graph.GetAdjacentArc(a.Heading, a.Coords));

                System.Action<float, float> both = (cost, colour) =>
                    Assert.All(new[] { a, back }, s => Assert.Equal(new[] { cost, colour }, new[] { s.Cost, s.CostColor }));
                graph.IncreaseCostWithoutColor(arc, 3);
                both(4, 1);
                graph.IncreaseColorWithoutCost(arc, 5);
                both(4, 6);

                h.GameSettings.mGameSpeedFactor = 10;
                TestGame.Frames(h, 90);
                both(1, 1);
            }
        }
    }
}
