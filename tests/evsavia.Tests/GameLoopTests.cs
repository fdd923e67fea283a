/*
 * Runs whole frames and checks what reaches the screen: the title text and cursor, a full restart
 * from command 10000, the back buffer after a size change, and the high score kept across games.
 * Pixels are read from the renderTargetGame target or from the back buffer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using static evsavia.Tests.TestGame;

namespace evsavia.Tests
{
    public class GameLoopTests
    {
        [Fact]
        public void TitleIsDrawnAndTheCursorMoves()
        {
            Run(g =>
            {
                g.Script("1, 1000");
                g.Frames(1);
                // The scene target is 1280x720, so a pixel sits at y * 1280 + x.
                var target = g.Get<RenderTarget2D>("renderTargetGame");
                var pixels = new Color[1280 * 720];
                target.GetData(pixels);
                Color At(int x, int y) => pixels[y * 1280 + x];
                // Title, START, EXIT and HIGH SCORE start at x 200; hiscore's digit sits below HIGH SCORE.
                foreach (int y in new[] { 201, 401, 417, 1, 30 })
                {
                    Assert.Equal(Color.White, At(203, y));
                }
                // The spot left of the text and the gap between the title and START stay unlit.
                Assert.NotEqual(Color.White, At(190, 201));
                Assert.NotEqual(Color.White, At(203, 300));

                Assert.Equal(0, g.Get<int>("title_cursol"));
                // game_main is called directly so that Update does not rebuild Trg from the
                // devices; bit 0x08 moves the cursor from 0 to 1 and 0x02 moves it back.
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
                // The kid's 10000 clears every actor and restarts the root at pc 0: the root's
                // color and spr2 read 0, both kids are gone, slot 1 reads 1 and act_shokika_flag
                // is back at 0.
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
        public void ScaleChangeDrawsTheBoxInProportion()
        {
            Run(g =>
            {
                // 300/100 takes slots 250 and 251 as the back buffer size, so one frame switches
                // to 640x360.
                g.Script("9, 13, 250, 4, 11, 640    9, 13, 251, 4, 11, 360    39, 300, 100    1, 1000");
                try
                {
                    g.Frames(1);
                    Assert.Equal(640, g.GraphicsDevice.PresentationParameters.BackBufferWidth);
                    Assert.Equal(360, g.GraphicsDevice.PresentationParameters.BackBufferHeight);
                    // At 0, Draw boxes the scene instead of filling the screen.
                    g.Set("screen_plus", 0);
                    g.Call("Draw", new GameTime());
                    var pixels = new Color[640 * 360];
                    g.GraphicsDevice.GetBackBufferData(pixels);
                    Color At(int x, int y) => pixels[y * 640 + x];
                    // The 1024x576 box at (128,72) on the 1280x720 layout is halved to 512x288 at
                    // (64,36), so the title's text at x 200 lands at 144, HIGH SCORE at y 36 and
                    // the 192 pixel wide BLASTER WING at y 116, 77 pixels wide.
                    Assert.Equal(Color.White, At(145, 37));
                    Assert.Equal(Color.Black, At(142, 37));
                    Assert.Equal(Color.Black, At(145, 34));
                    Assert.Equal(Color.White, At(219, 118));
                    Assert.Equal(Color.Black, At(223, 118));
                    Assert.Equal(Color.Black, At(219, 114));
                }
                finally
                {
                    // Puts the 1280x720 size back even when an assert fails.
                    g.Call("scalechange", 1280, 720);
                }
            });
        }

        [Fact]
        public void TitleKeepsTheHighestScore()
        {
            Run(g =>
            {
                g.Set("hiscore", 0);
                // Two scores of 150 make 300; then a new game from 0 scores 50.
                g.Script("9, 13, 11, 4, 11, 150    39, 2000, 7    9, 13, 11, 4, 11, 150    39, 2000, 7    1, 1 " +
                    "9, 13, 10, 4, 11, 0    9, 13, 11, 4, 11, 50    39, 2000, 7    1, 1000");
                // Frame 1 scores 300 and waits one frame; frame 2 resets slot 10 and scores 50,
                // which is below the kept 300.
                g.Frames(3);
                Assert.Equal(50, g.Work()[10]);
                var scene = g.Get<RenderTarget2D>("renderTargetGame");
                var pixels = new Color[1280 * 720];
                scene.GetData(pixels);
                // hiscore's lowest digit is at x 200 and each higher digit 16 pixels left: 300 shows three.
                Assert.Equal(Color.White, pixels[30 * 1280 + 171]);
                Assert.NotEqual(Color.White, pixels[30 * 1280 + 155]);
            });
        }
    }
}
