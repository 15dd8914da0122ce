/*
 * Exercises parts of a running skirmish: node names and privacy mode, Frame rotation maths,
 * sending viruses from a tower, a virus dying at its destination, camera panning during a zoom,
 * and the three skills. Skills are used as a player would use them: armed through the status bar,
 * then clicked on a ground point through the skill's own mouse handler. The tests then check the
 * node graph, the skill charges and GameStats. Skill index 0 is Scan, 1 is the zero day exploit
 * and 2 is the virus booster, as the test names show.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Hackwork.GameObjects;
using Hackwork.GuiElements;
using Hackwork.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Hackwork.Tests
{
    public class PartsTests
    {
        /// <summary>
        /// Gives the skill of that index one charge, arms it with its status bar button, puts the
        /// mouse on the ground position and left-clicks through the skill's own handler.
        /// </summary>
        private static bool UseSkill(Hackwork h, GameScreen g, int index, Vector2 target)
        {
            // A single charge lets callers check that a click uses it up (Amount 0) or that a miss
            // keeps it (Amount 1).
            g.Skills[index].Amount = 1;
            StatusBar bar = TestGame.Field<StatusBar>(g, "mStatusBar");
            // Status bar button 0 is pause, so skill index i sits at button i + 1.
            TestGame.Click(h, TestGame.Field<List<Button>>(bar, "mButtons")[index + 1]);
            // The ground point lies in the XZ plane at height 0, so target.Y becomes Z before the
            // camera maps it to window pixels.
            Vector2 screen = g.Camera.SpaceToScreenCoords(new Vector3(target.X, 0, target.Y));
            // The mouse takes whole pixels, so the point clicked is the target rounded to the
            // nearest pixel.
            Mouse.SetPosition((int)screen.X, (int)screen.Y);
            // A frame runs between moving the mouse and the click.
            h.RunOneFrame();
            // The handler returns true when it takes the click, and the tests expect true even for
            // misses.
            return ((IMouseReceiver)g.Skills[index]).ReceiveMouseEvent(MouseEvent.MouseSingleClickLeft, Mouse.GetState());
        }

        private static Node NearestNeutral(GameScreen g)
        {
            // Owner -1 marks a neutral node; ordering by distance to the player base picks the
            // neutral node nearest the player.
            return TestGame.Nodes(g).Where(n => n.Owner == -1).OrderBy(n => Vector2.Distance(n.Position, g.PlayerBasePosition)).First();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void NewNodesShowRealHostNamesOnlyWithoutPrivacyMode(bool privacy)
        {
            using (Hackwork h = TestGame.Start())
            {
                // Privacy is set before the skirmish starts, since node names are given when the
                // map is built.
                h.GameSettings.mPrivacyMode = privacy;
                GameScreen g = TestGame.StartSkirmish(h);
                List<string> names = TestGame.Nodes(g).Where(n => !n.IsBaseNode).Select(n => TestGame.Field<string>(n, "mNodeName")).ToList();
                Assert.NotEmpty(names);
                // The player's base always takes the machine's DNS host name, with or without
                // privacy.
                Assert.Equal(Dns.GetHostName(), TestGame.Field<string>(g.PlayerBases[0], "mNodeName"));
                Assert.All(names, n => Assert.Equal(!privacy, n.StartsWith("www.")));
            }
        }

        [Fact]
        public void DrawRendersANodesNameIntoTheTextureOfItsNamePlate()
        {
            using (Hackwork h = TestGame.Start())
            {
                Node n = NearestNeutral(TestGame.StartSkirmish(h));
                // After the rename, TextureRenderer.Draw must fill the render target that the name
                // quad uses as its texture.
                n.NodeName = "renamed";
                h.TextureRenderer.Draw();
                Texture2D plate = TestGame.Field<TexturedQuad>(n, "mNodeNameQuad").Texture;
                Assert.Same(TestGame.Field<RenderTarget2D>(n, "mRenderTarget"), plate);
                Color[] pixels = new Color[plate.Width * plate.Height];
                plate.GetData(pixels);
                // Any pixel that is not fully transparent counts as drawn text.
                Assert.Contains(pixels, p => p.A > 0);
            }
        }

        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            // The tolerance of 0.001 absorbs float rounding from the rotations.
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);
        }

        [Fact]
        public void FramesComposeTurnsAndFaceEveryDirection()
        {
            // a's turn, then b's: the yawed forward -X stays on the X axis while the up turns to +Z.
            Frame yaw = Frame.Origin;
            yaw.RotateWorld(Vector3.UnitY, MathHelper.PiOver2);
            Frame pitch = Frame.Origin;
            pitch.RotateWorld(Vector3.UnitX, MathHelper.PiOver2);
            Frame both = yaw + pitch;
            AssertNear(-Vector3.UnitX, both.Forward);
            AssertNear(Vector3.UnitZ, both.Up);

            // A turned and tilted frame faces a world direction.
            Frame f = Frame.Origin;
            f.RotateWorld(Vector3.UnitY, MathHelper.ToRadians(1));
            f.RotateLocal(Vector3.UnitX, 0.3f);
            Vector3 to = Vector3.Normalize(new Vector3(1, 0.5f, 2));
            // Setting Forward after a world yaw and a local pitch must turn the frame so that its
            // forward equals the normalized target.
            f.Forward = to;
            AssertNear(to, f.Forward);

            // Straight back, as a virus rolling south from a new frame.
            Frame back = Frame.Origin;
            // Here the target is exactly opposite the starting forward, a half turn.
            back.Forward = Vector3.UnitZ;
            AssertNear(Vector3.UnitZ, back.Forward);

            // Its own direction at another length, where rounding puts the cosine above one.
            Frame same = Frame.Origin;
            same.RotateWorld(Vector3.UnitY, MathHelper.ToRadians(1));
            Vector3 ahead = same.Forward;
            same.Forward = ahead * 3;
            // The result must be ahead itself, not ahead * 3, so Forward stays a unit direction.
            AssertNear(ahead, same.Forward);
        }

        [Fact]
        public void ASentVirusLeavesItsTowerAndTheOneAboveItStays()
        {
            using (Hackwork h = TestGame.Start())
            {
                GameScreen g = TestGame.StartSkirmish(h);
                Node own = g.PlayerBases[0];
                List<Virus> tower = own.Viruses[OsType.Windows];
                Virus top = tower.Last();
                // A virus put back after its path lookup failed keeps its destination, so the one below it is sent.
                top.Destination = own.ConnectedNodes[0];
                // With the counts { 0, 0, 1 }, exactly one virus must be sent toward the first
                // neighbour.
                Virus sent = Assert.Single(TestGame.Field<VirusCollection>(own, "mVirusCollection").SendViruses(own.ConnectedNodes[0], new List<int> { 0, 0, 1 }));
                // The sent virus is not the one on top: it has left the tower, while the top one
                // is still there.
                Assert.NotSame(top, sent);
                Assert.DoesNotContain(sent, tower);
                Assert.Contains(top, tower);
            }
        }

        [Fact]
        public void AVirusThatDiesInACollisionAtItsDestinationAttacksItNoMore()
        {
            using (Hackwork h = TestGame.Start())
            {
                GameScreen g = TestGame.StartSkirmish(h);
                Node n = NearestNeutral(g);
                // The defender count is taken first, to show later that the dead attacker removed
                // none.
                int defenders = n.TotalVirusCount;
                Virus attacker = new Virus(h, g, n.Position, OsType.Windows, null);
                attacker.LoadContent();
                attacker.Destination = n;
                // Placed on the node with the node as destination and a Linux virus already in
                // AttackedViruses, one Update must kill the attacker.
                attacker.AttackedViruses.Add(new Virus(h, g, n.Position, OsType.Linux, null));
                attacker.Update();
                Assert.True(attacker.IsDead);
                // The node stays neutral and keeps every defender.
                Assert.Equal(-1, n.Owner);
                Assert.Equal(defenders, n.TotalVirusCount);
            }
        }

        [Fact]
        public void APanKeepsThroughAZoomInTheSameInputPass()
        {
            using (Hackwork h = TestGame.Start())
            {
                GameScreen g = TestGame.StartSkirmish(h);
                // The look point starts at the origin, so a length above 1 afterwards can only
                // come from the pan.
                g.Camera.SetLookPointInYPlane(Vector2.Zero);
                // The mouse on the window's top edge pans the view.
                g.Camera.ReceiveMouseEvent(MouseEvent.MouseReleasedLeft, new MouseState(400, 0, 0, ButtonState.Released,
                    ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
                // Zooming in the same input pass must not drop the pending pan.
                g.Camera.Zoom(1);
                Assert.True(g.Camera.LookPointInXzPlane.Length() > 1);
            }
        }

        [Fact]
        public void ScanGrowsTheNeighboursOfTheClickedNode()
        {
            using (Hackwork h = TestGame.Start())
            {
                GameScreen g = TestGame.StartSkirmish(h);
                Node n = NearestNeutral(g);
                int links = n.ConnectedNodes.Count;
                // The buffer list is copied so the old buffers can still be checked after the
                // skill changes the graph.
                List<VertexBuffer> roads = new List<VertexBuffer>(TestGame.Field<List<VertexBuffer>>(TestGame.Field<object>(g.Graph, "mVertexBufferManager"), "mVertexBuffers"));
                Assert.True(UseSkill(h, g, 0, n.Position));
                // Scanning the node must add links to its neighbours.
                Assert.True(n.ConnectedNodes.Count > links);
                // The new roads rebuild the road buffers, and the old ones are released.
                h.RunOneFrame();
                // After one frame every old road buffer is disposed.
                Assert.All(roads, b => Assert.True(b.IsDisposed));
                // The charge is used up and counted once in the statistics.
                Assert.Equal(0, g.Skills[0].Amount);
                Assert.Equal(1, g.Gamestats.SkillsUsed);
            }
        }

        [Fact]
        public void VirusBoosterBoostsTheVirusesOfAnOwnNode()
        {
            using (Hackwork h = TestGame.Start())
            {
                GameScreen g = TestGame.StartSkirmish(h);
                Assert.True(UseSkill(h, g, 2, g.PlayerBasePosition));
                // Every virus in every OS list of the player base gets a BoostTime of 30000.
                Assert.All(g.PlayerBases[0].Viruses.Values.SelectMany(v => v), v => Assert.Equal(30000.0, v.BoostTime));
                Assert.Equal(0, g.Skills[2].Amount);
            }
        }

        [Fact]
        public void ZeroDayExploitTakesANeutralNodeAndMissesOwnNodesAndEmptyGround()
        {
            using (Hackwork h = TestGame.Start())
            {
                GameScreen g = TestGame.StartSkirmish(h);
                Node n = NearestNeutral(g);
                int count = TestGame.Nodes(g).Count;
                Assert.True(UseSkill(h, g, 1, n.Position));
                // The neutral node now belongs to player 0, and the node count grows.
                Assert.Equal(0, n.Owner);
                Assert.True(TestGame.Nodes(g).Count > count);
                Assert.Equal(0, g.Skills[1].Amount);
                Assert.Equal(1, g.Gamestats.SkillsUsed);

                // The point farthest from any node, so the mouse's whole pixels keep it a miss.
                Vector2 far = Enumerable.Range(0, 16).Select(i => g.PlayerBasePosition + 100 * new Vector2((float)System.Math.Cos(i * 0.4), (float)System.Math.Sin(i * 0.4)))
                    .OrderBy(p => g.Graph.GetClosestGameNode(p).Second).Last();
                // UseSkill refills the charge each time, so a miss shows as Amount staying 1.
                Assert.True(UseSkill(h, g, 1, far));
                // n now belongs to the player, so the exploit misses it too.
                Assert.True(UseSkill(h, g, 1, n.Position));
                Assert.Equal(1, g.Skills[1].Amount);
                // SkillsUsed stays at 1 because neither miss is counted.
                Assert.Equal(1, g.Gamestats.SkillsUsed);
            }
        }
    }
}
