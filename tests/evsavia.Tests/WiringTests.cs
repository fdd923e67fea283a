using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using static evsavia.Tests.TestGame;

namespace evsavia.Tests
{
    public class WiringTests
    {
        [Fact]
        public void TitleIsDrawnAndTheCursorMoves()
        {
            Run(g =>
            {
                g.Script("1, 1000");
                g.Frames(1);
                var target = g.Get<RenderTarget2D>("renderTargetGame");
                var pixels = new Color[1280 * 720];
                target.GetData(pixels);
                Color At(int x, int y) => pixels[y * 1280 + x];
                // Title, START, EXIT and HIGH SCORE start at x 200; hiscore's digit sits below HIGH SCORE.
                foreach (int y in new[] { 201, 401, 417, 1, 30 })
                {
                    Assert.Equal(Color.White, At(203, y));
                }
                Assert.NotEqual(Color.White, At(190, 201));
                Assert.NotEqual(Color.White, At(203, 300));

                Assert.Equal(0, g.Get<int>("title_cursol"));
                g.Set("Trg", 0x08);
                g.Call("game_main");
                Assert.Equal(1, g.Get<int>("title_cursol"));
                g.Set("Trg", 0x02);
                g.Call("game_main");
                Assert.Equal(0, g.Get<int>("title_cursol"));
            });
        }

        [Fact]
        public void Command10000RestartsFromTheRootActor()
        {
            Run(g =>
            {
                g.Script("9, 12, 51, 4, 11, 3    9, 12, 49, 4, 11, 5    6, 2, @kid    6, 2, @idle    1, 1000    kid: 39, 10000, 0    idle: 1, 1000");
                g.Frames(1);
                Assert.Equal((0, 0), (g.aact[1].color, g.aact[1].spr2));
                Assert.Equal((1, 0), (g.aact[1].kind, g.aact[1].pc));
                Assert.Equal((0, 0), (g.aact[2].kind, g.aact[3].kind));
                Assert.Equal(1, g.Work()[1]);
                Assert.Equal(0, g.Get<int>("act_shokika_flag"));
            });
        }

        [Fact]
        public void ScaleChangeResizesTheBackBufferAndSpriteScale()
        {
            Run(g =>
            {
                g.Script("9, 13, 250, 4, 11, 960    9, 13, 251, 4, 11, 540    39, 300, 100    1, 1000");
                try
                {
                    g.Frames(1);
                    Assert.Equal(960, g.GraphicsDevice.PresentationParameters.BackBufferWidth);
                    Assert.Equal(540, g.GraphicsDevice.PresentationParameters.BackBufferHeight);
                    Assert.Equal(0.75f, g.Get<Matrix>("SpriteScale").M11);
                }
                finally
                {
                    g.Call("scalechange", 1280, 720);
                }
            });
        }
    }
}
