/*
 * Checks the commands that aim and move actors: headings toward targets, heading steps, scaling,
 * orbit placement, random draws, rock push-back, bounces, screen clamps, leaving the screen and
 * ending the game. Scripts come from the TestGame helpers, run with act_main, and are read back
 * through aact and work slots.
 */
using System.Linq;
using Xunit;
using static evsavia.Tests.TestGame;

namespace evsavia.Tests
{
    public class MotionTests
    {
        [Fact]
        public void TargetLockSetDirTablesRandomOrbitPlacementAndEnd()
        {
            Run(g =>
            {
                (int x, int y)[] targets = { (500, 400), (400, 500), (300, 400), (400, 300), (500, 500), (300, 300) };
                // 31, 0, 3 turns the heading in slot 17 into a step in the root's fields 8 and 9.
                // 65536 is a whole step and 46341 is about 0.7071 of one, so heading 45 gives
                // (46341, 46341).
                int[] headings = { 0, 45, 90, 135, 180, 225, 270, 315 };
                // The orbit actor sits 50 out at angle 90 from the root at (400, 400), so 31, 200,
                // 4 places it at (400, 450).
                g.Script($@"
                    9, 12, 3, 4, 11, {P(400)}    9, 12, 4, 4, 11, {P(400)}    {Make(2)}
                    {string.Concat(targets.Select((t, i) => $"9, 15, 3, 4, 11, {P(t.x)}    9, 15, 4, 4, 11, {P(t.y)}    31, 0, 2    9, 13, {200 + i}, 4, 13, 17 "))}
                    {string.Concat(headings.Select((h, i) => $"9, 13, 17, 4, 11, {h}    31, 0, 3    9, 13, {210 + i * 2}, 4, 12, 8    9, 13, {211 + i * 2}, 4, 12, 9 "))}
                    9, 13, 5, 4, 11, 60     31, 0, 4    9, 13, 230, 4, 13, 5
                    9, 13, 5, 4, 11, -30    31, 0, 5    9, 13, 231, 4, 13, 5
                    {MakeAt("orbit", 2, (RadX, 50), (RadY, 50), (Tmp2, 90))}    23
                    9, 13, 5, 4, 11, 1    {Make(2)}    31, 100, 8
                    1, 1000
                    orbit: 31, 200, 4    1, 1    4, @orbit
                    idle: 1, 1000");
                g.Call("act_main");
                int[] w = g.Work();
                Assert.Equal(new[] { 0, 90, 180, 270, 45, 225 }, w[200..206]);
                Assert.Equal(new[] { 65536, 0, 46341, 46341, 0, 65536, -46341, 46341, -65536, 0, -46341, -46341, 0, -65536, 46341, -46341 }, w[210..226]);
                Assert.Equal((1024, -1024), (w[230], w[231]));
                int[] d = g.Get<int[]>("workbuf");
                // set_dir runs outside a script and leaves its step in workbuf 20 and 21.
                g.Call("set_dir", 90);
                var down = (d[20], d[21]);
                g.Call("set_dir", 270);
                Assert.Equal(((0, 65536), (0, -65536)), (down, (d[20], d[21])));
                Assert.Equal((P(400), P(450)), (g.aact[3].pos_x, g.aact[3].pos_y));
                Assert.Equal((2, P(328), P(168)), (g.aact[4].tmp2, g.aact[4].pos_x, g.aact[4].pos_y));

                // 31, 2, 5 draws into slot 55; over 40 draws every value must lie in 0 to 4, and
                // they may not all match.
                var draws = Enumerable.Range(0, 40).Select(_ =>
                {
                    g.Script("31, 2, 5    1, 1000");
                    g.Call("act_main");
                    return g.Work()[55];
                }).ToList();
                Assert.All(draws, d => Assert.InRange(d, 0, 4));
                Assert.True(draws.Distinct().Count() > 1);

                // 31, 0, 13 ends the game: end_flg becomes 1 and the root's pc goes back to 0. The
                // finally block clears end_flg again.
                g.Script("31, 0, 13");
                try
                {
                    g.Call("act_main");
                    Assert.Equal(1, g.Get<int>("end_flg"));
                    Assert.Equal(0, g.aact[1].pc);
                }
                finally
                {
                    g.Set("end_flg", 0);
                }
            });
        }

        [Fact]
        public void MovesPushBackBounceClampAndLeaveTheScreen()
        {
            Run(g =>
            {
                // Actors take aact slots in the order made: 2 stick, 3 its rock, 4 walk, 5 its
                // rock, 6 off, 7 move, 8 bounce, 9 bouncex, 10 and 11 clamp, 12 leave, 13 to 15
                // check.
                g.Script($@"
                    {MakeAt("stick", 2, (X, P(100)), (Y, P(100)))}
                    {Make(16, (X, P(100)), (Y, P(130)), (HitX, 20), (HitY, 10))}
                    {MakeAt("walk", 2, (X, P(600)), (Y, P(100)), (HitX, 8), (HitY, 8), (VelX, -1))}
                    {Make(16, (X, P(600)), (Y, P(120)), (HitX, 40), (HitY, 4))}
                    {MakeAt("off", 2, (X, P(1300)), (Y, P(100)), (VelX, 8 << 16))}
                    {MakeAt("move", 2, (X, P(200)), (Y, P(600)), (VelX, 3 << 16), (VelY, -2 << 16))}
                    {MakeAt("bounce", 2, (X, P(1270)), (Y, P(360)), (VelX, 4 << 16), (HitX, 16))}
                    {MakeAt("bouncex", 2, (X, P(10)), (Y, P(360)), (VelX, -4 << 16), (HitX, 16))}
                    {MakeAt("clamp", 2, (X, P(1275)), (Y, P(715)), (HitX, 16), (HitY, 8))}
                    {MakeAt("clamp", 2, (X, P(5)), (Y, P(5)), (HitX, 10), (HitY, 999))}
                    {MakeAt("leave", 2, (X, P(1590)), (Y, P(100)), (VelX, 20 << 16), (Hp, 1))}
                    {MakeAt("check", 2, (X, P(100)), (Y, P(-330)), (Hp, 1))}
                    {MakeAt("check", 2, (X, P(100)), (Y, P(100)), (Hp, 1))}
                    {MakeAt("check", 2, (X, P(100)), (Y, P(100)))}
                    1, 1000
                    {Loop("stick", 2000, 2)}
                    {Loop("walk", 2000, 3)}
                    off: 39, 2000, 29    35, @gone    1, 1    4, @off
                    gone: 9, 12, 21, 4, 11, 1    1, 1000
                    {Loop("move", 2000, 42)}
                    {Loop("bounce", 2000, 43)}
                    {Loop("bouncex", 2000, 48)}
                    {Loop("clamp", 2000, 44)}
                    {Loop("leave", 300, 2)}
                    {Loop("check", 300, 3)}
                    idle: 1, 1000");
                int[] w = g.Work();
                // 2000/2 reads slot 333 as the stick being pressed and slot 331 as its heading;
                // heading 0 moves the stick actor 8 pixels right.
                w[333] = 1;
                w[331] = 0;
                g.Call("act_main");
                Assert.Equal((P(108), P(100), 1), (g.aact[2].pos_x, g.aact[2].pos_y, w[90]));
                Assert.Equal((P(104), 0), (g.aact[4].pos_y, g.aact[4].tmp1));
                Assert.Equal(0, g.aact[6].tmp1);
                Assert.Equal((P(203), P(598)), (g.aact[7].pos_x, g.aact[7].pos_y));
                Assert.Equal((-4 << 16, 4 << 16), (g.aact[8].vel_x, g.aact[9].vel_x));
                // The clamp keeps each box inside 1280x720: 1275 and 715 with hit fields of 16 and
                // 8 come back to 1264 and 712.
                Assert.Equal((P(1264), P(712)), (g.aact[10].pos_x, g.aact[10].pos_y));
                Assert.Equal((P(10), P(10)), (g.aact[11].pos_x, g.aact[11].pos_y));
                // 300/2 removes the leave actor once it is past the edge. 300/3 keeps only the
                // check actor that is on screen with hp; the one at y -330 and the one without hp
                // are removed.
                Assert.Equal(new[] { 0, 0, 1, 0 }, new[] { g.aact[12].kind, g.aact[13].kind, g.aact[14].kind, g.aact[15].kind });

                // Heading 90 moves the stick actor down onto the rock, which pushes it back up.
                w[331] = 90;
                g.Call("act_main");
                Assert.Equal((P(108), P(98), 0), (g.aact[2].pos_x, g.aact[2].pos_y, w[90]));
                Assert.Equal(1, g.aact[6].tmp1);
                g.Call("act_main");
                Assert.Equal((P(600), P(108), 4), (g.aact[4].pos_x, g.aact[4].pos_y, g.aact[4].tmp1));
                g.Call("act_main");
                Assert.Equal(P(596), g.aact[4].pos_x);

                // With the stick centred only the clamp runs.
                w[333] = 0;
                g.aact[2].pos_x = P(2000);
                g.aact[2].pos_y = P(-50);
                g.Call("act_main");
                Assert.Equal((P(1264), P(16)), (g.aact[2].pos_x, g.aact[2].pos_y));
            });
        }
    }
}
