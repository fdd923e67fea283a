/*
 * Checks what the game puts out: sprites and their effects drawn into the scene, the 16:9 box on
 * the back buffer, queued sound effects, the twelve songs, and the trial flag. Pixels are read
 * back after Frames. The sound and trial cases reach non-public framework members through
 * reflection.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static evsavia.Tests.TestGame;

namespace evsavia.Tests
{
    public class OutputTests
    {
        [Fact]
        public void SpritesNumbersStringsLaserAndRippleAreDrawn()
        {
            Run(g =>
            {
                // 29, 4, 6 puts group 6 in control state 4, which
                // PauseStopsHidesResumesAndRemovesAGroup uses to hide a group, so the group 6
                // sprite at (100, 300) stays unlit.
                g.Script($@"
                    36, 1, 4, 0, 0, 32, 32, 16, 16    29, 4, 6
                    {Make(2, (Sprite, 1), (Put, 1), (X, P(100)), (Y, P(100)))}
                    {Make(2, (Sprite, 1), (Put, 1), (X, P(300)), (Y, P(100)), (Pal, 5))}
                    {Make(2, (Sprite, 1), (Put, 1), (X, P(500)), (Y, P(100)), (Pal, -5))}
                    {Make(2, (Sprite, 1), (Put, 1), (X, P(700)), (Y, P(100)), (Toumei, 0))}
                    {Make(2, (Sprite, 1), (Put, 1), (X, P(900)), (Y, P(100)), (Zoom, 200))}
                    {Make(2, (Sprite, 1), (Put, 1), (X, P(1100)), (Y, P(100)), (Kaiten, 45))}
                    {Make(6, (Sprite, 1), (Put, 1), (X, P(100)), (Y, P(300)))}
                    {Make(2, (Sprite, 1), (Put, 0), (X, P(300)), (Y, P(300)))}
                    {Make(2, (Sprite, 1), (Put, 1), (X, P(500)), (Y, P(300)), (Z, 10), (Pal, 5))}
                    {Make(2, (Sprite, 1), (Put, 1), (X, P(500)), (Y, P(300)), (Z, 0), (Pal, -5))}
                    {Make(2, (Sprite, 4096), (Put, 1), (X, P(700)), (Y, P(300)), (VelX, 7))}
                    {Make(2, (Sprite, 4094), (Put, 1), (X, P(900)), (Y, P(300)), (VelX, 1), (VelY, 255))}
                    {Make(2, (Sprite, 4101), (Put, 1), (X, P(300)), (Y, P(500)), (Tmp4, P(600)), (Tmp1, 50), (Tmp2, 10))}
                    {Make(2, (Sprite, 1), (Put, 1), (X, P(500)), (Y, P(500)), (Toumei, 999))}
                    {Make(2, (Sprite, 1), (Put, 1), (X, P(700)), (Y, P(500)), (Toumei, 127))}
                    1, 1000
                    idle: 1, 1000");
                g.Frames(1);
                var pixels = new Color[1280 * 720];
                g.Get<RenderTarget2D>("renderTargetGame").GetData(pixels);
                Color At(int x, int y) => pixels[y * 1280 + x];
                // A corner far from every actor gives the background colour to compare against.
                Color blank = At(5, 700);

                Assert.Equal(Color.White, At(100, 100));
                // The 32 pixel sprite is centred and covers 84 to 115, so 85 is lit and 83 is not.
                Assert.Equal(Color.White, At(85, 85));
                Assert.Equal(blank, At(83, 100));
                // Pal 5 tints red and pal -5 tints blue.
                Assert.Equal(new Color(255, 0, 0), At(300, 100));
                Assert.Equal(new Color(0, 0, 255), At(500, 100));
                Assert.Equal(blank, At(700, 100));
                // Zoom 200 doubles the sprite to 64 pixels, covering 868 to 931, so 870 is lit and
                // 866 is not.
                Assert.Equal(Color.White, At(870, 70));
                Assert.Equal(blank, At(866, 100));
                Assert.Equal(Color.White, At(1100, 80));
                Assert.Equal(blank, At(1086, 86));
                Assert.Equal(blank, At(100, 300));
                Assert.Equal(blank, At(300, 300));
                // Of the two sprites at (500, 300), the Z 0 blue one is drawn over the Z 10 red
                // one.
                Assert.Equal(new Color(0, 0, 255), At(500, 300));
                Assert.Equal(Color.White, At(705, 330));
                Assert.Equal(blank, At(690, 310));
                Assert.Equal(Color.White, At(905, 305));
                Assert.Equal(Color.White, At(305, 545));
                Assert.Equal(blank, At(305, 555));
                Assert.Equal(blank, At(315, 505));
                // Toumei 999 still draws fully opaque, while 127 leaves the red channel near half
                // of 255.
                Assert.Equal(Color.White, At(500, 500));
                Assert.InRange(At(700, 500).R, 120, 135);

                // meirei2 2000/1 lets work slot 71 grow the 16:9 box: 0 shows the game image at
                // 1024x576 from (128, 72), 100 fills the screen.
                var screen = new Color[1280 * 720];
                foreach (int plus in new[] { 100, 0 })
                {
                    g.Script($@"
                        36, 1, 4, 0, 0, 32, 32, 16, 16    9, 13, 71, 4, 11, {plus}    39, 2000, 1
                        {Make(2, (Sprite, 1), (Put, 1), (X, P(16)), (Y, P(360)))}
                        1, 1000
                        idle: 1, 1000");
                    g.Frames(2);
                    g.GraphicsDevice.GetBackBufferData(screen);
                    Assert.Equal(plus, g.Get<int>("screen_plus"));
                    // The sprite spans 0 to 31 in the scene. At 100 it stays at 0 to 31, so x 10
                    // is lit and 40 is not. At 0 the box scales by 1024 / 1280 = 0.8 from x 128,
                    // putting the sprite near 128 to 153, so 140 is lit and 10, outside the box,
                    // is black.
                    Assert.Equal(Color.White, screen[360 * 1280 + (plus == 100 ? 10 : 140)]);
                    Assert.Equal(Color.Black, screen[360 * 1280 + (plus == 100 ? 40 : 10)]);
                }
            });
        }

        [Fact]
        public void SoundEffectsAreQueuedAndPlayedOnceAFrame()
        {
            Run(g =>
            {
                // 600/6 queues the effect named in slot 253 and counts repeats: effect 10 twice,
                // effect 41 once.
                g.Script("9, 13, 253, 4, 11, 10    39, 600, 6    39, 600, 6    9, 13, 253, 4, 11, 41    39, 600, 6    1, 1000");
                g.Call("act_main");
                int[] queued = g.Get<int[]>("se_number");
                Assert.Equal((2, 1), (queued[10], queued[41]));
                // The count of playing instances comes from the framework's internal pool.
                var playing = (IList)typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.SoundEffectInstancePool")
                    .GetField("_playingInstances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                int before = playing.Count;
                g.Call("se_play_go");
                // se_play_go starts one instance per queued effect, not one per request.
                Assert.Equal(before + 2, playing.Count);
                g.Call("se_clear");
                Assert.All(queued, n => Assert.Equal(0, n));
            });
        }

        [Fact]
        public void MusicPlaysTheTwelveSongsAndStops()
        {
            Run(g =>
            {
                // Slot 246 picks the song for 600/5: 1 to 3 are the named songs, and 4 to 12 are
                // bgm_stage02 to bgm_stage10.
                string[] songs = new[] { "bgm_Aldehyde", "r_anime_flying", "mp3_end" }.Concat(Enumerable.Range(2, 9).Select(i => $"bgm_stage{i:00}")).ToArray();
                for (int n = 1; n <= 12; n++)
                {
                    g.Script($"9, 13, 246, 4, 11, {n}    39, 600, 5    1, 1000");
                    g.Frames(1);
                    Assert.Equal(MediaState.Playing, MediaPlayer.State);
                    Assert.Equal(songs[n - 1], MediaPlayer.Queue.ActiveSong.Name);
                    // Only songs 2 and 3 play once, and only song 1 plays at 0.6 volume.
                    Assert.Equal(n != 2 && n != 3, MediaPlayer.IsRepeating);
                    Assert.Equal(n == 1 ? 0.6f : 1.0f, MediaPlayer.Volume);
                }
                g.Script("39, 600, 5    1, 1000");
                g.Frames(1);
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            });
        }

        [Fact]
        public void TrialFlagFollowsTheGuideAndStaysTrialUnlessATestSaysOtherwise()
        {
            Run(g =>
            {
                MethodInfo setTrial = typeof(Guide).GetMethod("SetTrialModeForTest", BindingFlags.NonPublic | BindingFlags.Static);
                // 2000/52 writes the trial state into slot 69, which is then copied to slot 100;
                // both read 1 in trial mode.
                g.Script("39, 2000, 52    9, 13, 100, 4, 13, 69    1, 1000");
                g.Frames(1);
                Assert.Equal((1, 1), (g.Work()[69], g.Work()[100]));
                setTrial.Invoke(null, new object[] { false });
                try
                {
                    g.Call("act_init");
                    g.Call("act_main");
                    Assert.Equal(0, g.Work()[100]);
                    g.Script("9, 13, 69, 4, 11, 1    1, 1000");
                    g.Call("act_main");
                    // A frame rewrites slot 69 from the Guide, so the script's 1 is gone once
                    // trial mode is off.
                    g.Frames(1);
                    Assert.Equal(0, g.Work()[69]);
                }
                finally
                {
                    // Trial mode is restored even when an assert fails.
                    setTrial.Invoke(null, new object[] { true });
                }
                g.Frames(1);
                Assert.Equal(1, g.Work()[69]);
            });
        }
    }
}
