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
            g.Skills[index].Amount = 1;
            StatusBar bar = TestGame.Field<StatusBar>(g, "mStatusBar");
            TestGame.Click(h, TestGame.Field<List<Button>>(bar, "mButtons")[index + 1]);
            Vector2 screen = g.Camera.SpaceToScreenCoords(new Vector3(target.X, 0, target.Y));
            Mouse.SetPosition((int)screen.X, (int)screen.Y);
            h.RunOneFrame();
            return ((IMouseReceiver)g.Skills[index]).ReceiveMouseEvent(MouseEvent.MouseSingleClickLeft, Mouse.GetState());
        }

        private static Node NearestNeutral(GameScreen g)
        {
            return TestGame.Nodes(g).Where(n => n.Owner == -1).OrderBy(n => Vector2.Distance(n.Position, g.PlayerBasePosition)).First();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void NewNodesShowRealHostNamesOnlyWithoutPrivacyMode(bool privacy)
        {
            using (Hackwork h = TestGame.Start())
            {
                h.GameSettings.mPrivacyMode = privacy;
                GameScreen g = TestGame.StartSkirmish(h);
                List<string> names = TestGame.Nodes(g).Where(n => !n.IsBaseNode).Select(n => TestGame.Field<string>(n, "mNodeName")).ToList();
                Assert.NotEmpty(names);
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
                n.NodeName = "renamed";
                h.TextureRenderer.Draw();
                Texture2D plate = TestGame.Field<TexturedQuad>(n, "mNodeNameQuad").Texture;
                Assert.Same(TestGame.Field<RenderTarget2D>(n, "mRenderTarget"), plate);
                Color[] pixels = new Color[plate.Width * plate.Height];
                plate.GetData(pixels);
                Assert.Contains(pixels, p => p.A > 0);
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
                Assert.True(UseSkill(h, g, 0, n.Position));
                Assert.True(n.ConnectedNodes.Count > links);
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
                Assert.Equal(0, n.Owner);
                Assert.True(TestGame.Nodes(g).Count > count);
                Assert.Equal(0, g.Skills[1].Amount);
                Assert.Equal(1, g.Gamestats.SkillsUsed);

                // The point farthest from any node, so the mouse's whole pixels keep it a miss.
                Vector2 far = Enumerable.Range(0, 16).Select(i => g.PlayerBasePosition + 100 * new Vector2((float)System.Math.Cos(i * 0.4), (float)System.Math.Sin(i * 0.4)))
                    .OrderBy(p => g.Graph.GetClosestGameNode(p).Second).Last();
                Assert.True(UseSkill(h, g, 1, far));
                Assert.True(UseSkill(h, g, 1, n.Position));
                Assert.Equal(1, g.Skills[1].Amount);
                Assert.Equal(1, g.Gamestats.SkillsUsed);
            }
        }
    }
}
