/*
 * Drives single frames of scripted actor rules and checks the sprite, colour, velocity, position
 * and work-slot values each rule leaves behind. Every case calls Once, which loads a fresh script
 * into the game and runs one act_main frame, so results show up in aact[1] or aact[2] and in the
 * work array w. Some cases run further act_main calls afterwards to watch animation advance across
 * frames.
 */
using System.Linq;
using Xunit;
using static evsavia.Tests.TestGame;

namespace evsavia.Tests
{
    public class SpriteRuleTests
    {
        /// <summary>
        /// Appends a fixed tail labelled idle to each script, then steps exactly one frame. Cases
        /// that need later frames call act_main themselves.
        /// </summary>
        private static void Once(Game1 g, string script)
        {
            g.Script(script + "    1, 1000    idle: 1, 1000");
            g.Call("act_main");
        }

        [Fact]
        public void SpritesFollowDirectionColourAndTables()
        {
            Run(g =>
            {
                int[] w = g.Work();
                // For each tuple, sprite must equal the listed id, spr2 must be that id with its
                // low bit cleared and spr3 the same id with it set. For example, 407 gives spr2
                // 406 and spr3 407.
                foreach ((int vx, int vy, int tmp4, int sprite) in new[] { (1, 0, 0, 406), (1, 1, 1, 407), (0, 1, 0, 402), (-1, 0, 0, 404), (0, -1, 1, 409), (1, -1, 0, 406) })
                {
                    // A negative vy is written as 0x80000000 plus vy, so -1 reaches the script as
                    // 2147483647.
                    Once(g, $"9, 12, 8, 4, 11, {vx}    9, 12, 9, 4, 11, {(vy < 0 ? 0x80000000L + vy : vy)}    9, 12, 42, 4, 11, {tmp4}    39, 2000, 5");
                    Assert.Equal(sprite, g.aact[1].sprite);
                    Assert.Equal((sprite & ~1, sprite | 1), (g.aact[1].spr2, g.aact[1].spr3));
                }

                // Each colour value maps to its own base in w[299]: 0 gives 410, 3 gives 470 and 6
                // gives 530.
                foreach ((int color, int basis) in new[] { (0, 410), (3, 470), (6, 530) })
                {
                    Once(g, $"9, 12, 51, 4, 11, {color}    39, 2000, 17");
                    Assert.Equal(basis, w[299]);
                }
                // With colour 100, which has no entry in that table, w[299] keeps its preset 5.
                // w[99] becomes 1 only if the script gets through to label f.
                Once(g, "9, 13, 299, 4, 11, 5    9, 12, 51, 4, 11, 100    39, 2000, 17    35, @f    1, 1000    f: 9, 13, 99, 4, 11, 1");
                Assert.Equal((5, 1), (w[299], w[99]));

                Once(g, $"9, 13, 23, 4, 11, {P(500)}    9, 12, 3, 4, 11, {P(100)}    9, 12, 15, 4, 11, 1    9, 12, 51, 4, 11, 3    39, 2000, 21");
                Assert.Equal((20 << 16, 0, 2, 466, 467), (g.aact[1].vel_x, g.aact[1].vel_y, g.aact[1].hp, g.aact[1].spr2, g.aact[1].spr3));
                // Lowering the first input from P(500) to P(50) flips vel_x from 20 << 16 to -8 <<
                // 16 and spr2 from 466 to 404.
                Once(g, $"9, 13, 23, 4, 11, {P(50)}    9, 12, 3, 4, 11, {P(100)}    39, 2000, 21");
                Assert.Equal((-8 << 16, 404), (g.aact[1].vel_x, g.aact[1].spr2));

                Once(g, "9, 12, 51, 4, 11, 2    39, 2000, 22");
                Assert.Equal(451, g.aact[1].sprite);
                // Either 0 or 3 is accepted here, because tmp1 can come out as either value.
                Assert.Contains(g.aact[1].tmp1, new[] { 0, 3 });
                Once(g, "9, 12, 6, 4, 11, 100    9, 12, 49, 4, 11, 101    9, 12, 50, 4, 11, 102    9, 12, 51, 4, 11, 2    39, 2000, 23");
                Assert.Equal((140, 141, 142), (g.aact[1].sprite, g.aact[1].spr2, g.aact[1].spr3));
                Once(g, $"9, 12, 51, 4, 11, 4    {Make(2)}    39, 2000, 24");
                Assert.Equal((3, 411, 4, P(424)), (g.aact[2].tmp1, g.aact[2].sprite, g.aact[2].color, g.aact[2].tmp2));
                // Only the whole-pixel part (>> 16) is range-checked, so the values may differ
                // between runs within these bounds.
                Assert.InRange(g.aact[2].vel_x >> 16, 0, 19);
                Assert.InRange(g.aact[2].vel_y >> 16, -21, -18);

                // Two runs starting at 65534 give 65535 and then 1, so 0 never appears.
                g.Set("boss_act_num", 65534);
                Once(g, "39, 2000, 41");
                Assert.Equal(65535, g.aact[1].color);
                Once(g, "39, 2000, 41");
                Assert.Equal(1, g.aact[1].color);

                foreach ((int value, int ones, int tens) in new[] { (47, 7, 4), (5, 5, 0) })
                {
                    // The value is split into ones and tens digits, so 47 gives 7 and 4, and 5
                    // gives 5 and 0.
                    Once(g, $"9, 13, 319, 4, 11, {value}    39, 1000, 6");
                    Assert.Equal((ones, tens), (w[333], w[334]));
                }

                // Bars: 2000/36 and 2000/37 place y by a ratio of 720 pixels, 2000/38 places x by a
                // ratio of 1280 and animates while the gauge is full.
                Once(g, "9, 13, 347, 4, 11, 1    9, 13, 349, 4, 11, 4    9, 13, 348, 4, 11, 3    9, 13, 350, 4, 11, 4    39, 2000, 36    9, 13, 100, 4, 12, 4    39, 2000, 37");
                Assert.Equal((P(-180), P(180)), (w[100], g.aact[1].pos_y));
                Once(g, "9, 13, 351, 4, 11, 1    9, 13, 352, 4, 11, 2    39, 2000, 38");
                Assert.Equal((P(0), 138), (g.aact[1].pos_x, g.aact[1].sprite));
                Once(g, "9, 13, 351, 4, 11, 2    9, 13, 352, 4, 11, 2    l: 39, 2000, 38    1, 1    4, @l");
                Assert.Equal((P(640), 168), (g.aact[1].pos_x, g.aact[1].sprite));
                // One more frame with the gauge still full moves the sprite on from 168 to 169.
                g.Call("act_main");
                Assert.Equal(169, g.aact[1].sprite);

                // 2000/49 gives a direction code only on the frame the stick moves off centre.
                foreach ((int angle, int code) in new[] { (90, 2), (0, 6), (45, 6), (360, 6), (270, 8), (180, 4), (135, 4), (225, 4), (315, 6) })
                {
                    // The second rule run gives 0 in w[366], while w[100] still holds the code
                    // from the first. For example, 90 gives 2, 270 gives 8 and 135 gives 4.
                    Once(g, $"9, 13, 333, 4, 11, 1    9, 13, 331, 4, 11, {angle}    39, 2000, 49    9, 13, 100, 4, 13, 366    39, 2000, 49");
                    Assert.Equal((code, 0), (w[100], w[366]));
                }

                Once(g, "l: 39, 2000, 8    1, 1    4, @l");
                int[] sprites = g.Get<int[]>("bg_sprite_arr");
                // Entries 2 and 8 of the live table are patched so the frames below can be tracked
                // by sprite.
                sprites[2] = 7;
                sprites[8] = 9;
                g.Script("l: 39, 2000, 8    1, 1    4, @l");
                g.Call("act_main");
                Assert.Equal(7, g.aact[1].sprite);
                g.Call("act_main");
                g.Call("act_main");
                g.Call("act_main");
                Assert.Equal(9, g.aact[1].sprite);
                g.Call("act_main");
                Assert.Equal((10, 9), (g.aact[1].tmp1, g.aact[1].sprite));
                // Both patched entries are set back to 1 before Run ends.
                sprites[2] = sprites[8] = 1;
            });
        }
    }
}
