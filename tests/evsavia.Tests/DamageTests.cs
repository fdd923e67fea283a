/*
 * Checks the script commands that trade hp, score and invincibility between actors, and the score,
 * power and combo counters. Each case writes a short script, runs act_main, and reads actor fields
 * from aact and slots from Work. Self writes the running actor's own fields, Other makes a second
 * actor beside it, and Once joins them to one command.
 */
using System.Linq;
using Xunit;
using static evsavia.Tests.TestGame;

namespace evsavia.Tests
{
    public class DamageTests
    {
        /// <summary>
        /// Each pair becomes 9, 12, field, 4, 11, value, which writes a constant into the running
        /// actor's field; the trailing space keeps concatenated groups apart.
        /// </summary>
        private static string Self(params (int field, int value)[] fields) => string.Concat(fields.Select(f => $"9, 12, {f.field}, 4, 11, {f.value} "));

        // Runs the root actor once: its own fields, the actors it makes, then a command whose flag
        // lands in work slot 99. Byte 8, where hit effects start, idles.
        private static void Once(Game1 g, string setup, int command, int sub)
        {
            // 35 jumps to flag when the command has raised the flag, and every path ends in a long
            // wait, so the actor stops there for the rest of the call.
            g.Script($"4, @start    1, 1000    start: {setup}    39, {command}, {sub}    35, @flag    1, 1000    flag: 9, 13, 99, 4, 11, 1    1, 1000    idle: 1, 1000");
            g.Call("act_main");
        }

        private static readonly string Me = Self((X, P(100)), (Y, P(100)), (HitX, 10), (HitY, 10));

        /// <summary>
        /// The extra fields follow the defaults, and the asserts read the made actor as aact[2].
        /// </summary>
        private static string Other(int group, params (int field, int value)[] fields) =>
            Make(group, new[] { (X, P(100)), (Y, P(100)), (HitX, 5), (HitY, 5) }.Concat(fields).ToArray());

        [Fact]
        public void HitCommandsTradeHitPointsAndScore()
        {
            Run(g =>
            {
                int[] w = g.Work();
                // No se_clear runs between cases, so these counts build up, and each assert reads
                // a different index.
                int[] queued = g.Get<int[]>("se_number");

                // 1000/16 against group 4 takes 3 from the root's 10 and leaves the made actor at
                // 0; against a group 6 actor of 30 hp both end at 0.
                Once(g, Me + Self((Hp, 10)) + Other(4, (Hp, 3)), 1000, 16);
                Assert.Equal((7, 0), (g.aact[1].hp, g.aact[2].hp));
                Once(g, Me + Self((Hp, 10)) + Other(6, (Hp, 30)), 1000, 16);
                Assert.Equal((0, 0), (g.aact[1].hp, g.aact[2].hp));

                // 1000/20 takes the root's hp from the made actor: 5 - 2 leaves 3 and no flag,
                // while 5 - 5 reaches 0 and raises it.
                Once(g, Self((Hp, 2)) + Other(3, (Hp, 5)), 1000, 20);
                // pal 2 is set on the other actor, which counts it down on its own turn that frame.
                Assert.Equal((3, 1, 0), (g.aact[2].hp, g.aact[2].pal, w[99]));
                Once(g, Self((Hp, 5)) + Other(3, (Hp, 5)), 1000, 20);
                Assert.Equal((0, 1), (g.aact[2].hp, w[99]));

                Once(g, Me + Self((Hp, 3)) + Other(16), 2000, 4);
                Assert.Equal((0, 1, 1), (g.aact[1].hp, w[99], queued[24]));

                // 2000/6 against group 13 takes the made actor's 3 from the root's 10, sets the
                // root's pal to 2 and puts 10 in slot 11; with matching ActorColor neither hp
                // moves.
                Once(g, Me + Self((Hp, 10), (Score, 300)) + Other(13, (Hp, 3)), 2000, 6);
                Assert.Equal((7, 0, 2, 0, 10, 1), (g.aact[1].hp, g.aact[2].hp, g.aact[1].pal, w[99], w[11], queued[38]));
                Once(g, Me + Self((Hp, 10), (Score, 2000), (ActorColor, 1)) + Other(6, (Hp, 4), (ActorColor, 2)), 2000, 6);
                Assert.Equal((6, 0, 40, 1), (g.aact[1].hp, g.aact[2].hp, w[11], queued[19]));
                Once(g, Me + Self((Hp, 10), (ActorColor, 1)) + Other(6, (Hp, 4), (ActorColor, 1)), 2000, 6);
                Assert.Equal((10, 4), (g.aact[1].hp, g.aact[2].hp));
                Once(g, Me + Self((Hp, 2)) + Other(13, (Hp, 5)), 2000, 6);
                Assert.Equal((0, 1), (g.aact[1].hp, w[99]));

                Once(g, Me + Self((Hp, 4)) + Other(16, (Hp, 10)), 2000, 14);
                Assert.Equal((4, 6), (g.aact[1].hp, g.aact[2].hp));

                // For 2000/18, sprite 271 on the made actor keeps the trade; without it the root
                // keeps 10 and the made actor goes from 3 to 6.
                Once(g, Me + Self((Hp, 10)) + Other(13, (Hp, 3), (Sprite, 271)), 2000, 18);
                Assert.Equal((7, 0), (g.aact[1].hp, g.aact[2].hp));
                Once(g, Me + Self((Hp, 10)) + Other(13, (Hp, 3)), 2000, 18);
                Assert.Equal((10, 6, 1, 1), (g.aact[1].hp, g.aact[2].hp, g.aact[2].color, queued[11]));
                Once(g, Me + Self((Hp, 1)) + Other(7), 2000, 18);
                Assert.Equal((0, 1), (g.aact[1].hp, w[99]));

                Once(g, Me + Self((Hp, 10)) + Other(13, (Hp, 9)), 2000, 25);
                Assert.Equal((6, 0, 2, 10), (g.aact[1].hp, g.aact[2].hp, g.aact[1].pal, w[11]));
            });
        }

        [Fact]
        public void EnemyAttacksHurtOnlyOutsideInvincibility()
        {
            Run(g =>
            {
                int[] w = g.Work();
                // 300/3 on an actor hit by group 1: my_damage_sub lowers the hit actor's hp, shows
                // it in slot 21 and starts 120 frames of invincibility in slot 13.
                Once(g, Me + Self((Hp, 5)) + Other(1, (Hp, 1)), 300, 3);
                Assert.Equal((0, 0, 120, 5, 1), (g.aact[2].hp, w[21], w[13], w[29], g.Get<int[]>("se_number")[16]));
                // Slot 13 preset to 2, or slot 354 at 1, leaves the hit actor's 3 hp alone.
                Once(g, Me + Self((Hp, 5), (Sprite, 9)) + "9, 13, 13, 4, 11, 2    " + Other(1, (Hp, 3)), 300, 3);
                Assert.Equal((3, 2), (g.aact[2].hp, w[13]));
                Once(g, Me + Self((Hp, 5)) + "9, 13, 354, 4, 11, 1    " + Other(1, (Hp, 3)), 300, 3);
                Assert.Equal((3, 0), (g.aact[2].hp, w[13]));
                // A body hit from group 16 removes the actor.
                Once(g, Me + Self((Hp, 5)) + Other(16), 300, 3);
                Assert.Equal(0, g.aact[1].kind);

                // 700/1 counts slot 13 down with the actor half see-through, then makes it opaque.
                g.Script("9, 13, 13, 4, 11, 2    l: 39, 700, 1    1, 1    4, @l");
                g.Call("act_main");
                Assert.Equal((1, 127), (w[13], g.aact[1].toumei));
                g.Call("act_main");
                g.Call("act_main");
                Assert.Equal((0, 31), (w[13], g.aact[1].toumei));

                // Hit tests built on the point checks: 2000/13 removes overlapping group 6 actors
                // and leaves an effect in group 13, 2000/15 and 2000/27 test circles around slots 23/24.
                Once(g, Me + Other(6, (Hp, 1)), 2000, 13);
                Assert.Equal((0, 13, 1), (g.aact[2].kind, g.aact[3].group, g.Get<int[]>("se_number")[26]));
                // The point in slots 23 and 24 is 80 or 200 pixels from the group 4 actor, then
                // 105 or 115 from the root, so each radius lies between its pair.
                Once(g, $"9, 13, 23, 4, 11, {P(100)}    9, 13, 24, 4, 11, {P(180)}    " + Other(4), 2000, 15);
                Assert.Equal(1, w[99]);
                Once(g, $"9, 13, 23, 4, 11, {P(100)}    9, 13, 24, 4, 11, {P(300)}    " + Other(4), 2000, 15);
                Assert.Equal(0, w[99]);
                Once(g, Me + $"9, 13, 23, 4, 11, {P(100)}    9, 13, 24, 4, 11, {P(205)}", 2000, 27);
                Assert.Equal(1, w[99]);
                Once(g, Me + $"9, 13, 23, 4, 11, {P(100)}    9, 13, 24, 4, 11, {P(215)}", 2000, 27);
                Assert.Equal(0, w[99]);
            });
        }

        [Fact]
        public void ScorePowerGaugeAndComboCounters()
        {
            Run(g =>
            {
                int[] w = g.Work();
                // 2000/7 moves slot 11's 7 into slot 10's 5, leaving 12 and 0.
                g.Script("9, 13, 10, 4, 11, 5    9, 13, 11, 4, 11, 7    9, 13, 304, 4, 11, 1    9, 13, 272, 4, 11, 1    9, 13, 49, 4, 11, 5    l: 39, 2000, 7    1, 1    4, @l");
                g.Call("act_main");
                Assert.Equal((12, 0, 12, 1), (w[10], w[11], w[297], w[272]));
                g.Call("act_main");
                Assert.Equal((4, 1280, 24), (w[49], w[272], w[297]));

                // power_downdown steps slot 49 down the ladder 7, 6, 5, 4, 2, 0; values off the
                // ladder, such as 3 and 1, stay put.
                foreach ((int from, int to) in new[] { (7, 6), (6, 5), (5, 4), (4, 2), (2, 0), (3, 3), (1, 1) })
                {
                    w[49] = from;
                    g.Call("power_downdown");
                    Assert.Equal(to, w[49]);
                }

                g.Script("9, 13, 364, 4, 11, 10    9, 13, 357, 4, 11, 95    9, 13, 365, 4, 11, 100    9, 13, 352, 4, 11, 1    39, 2000, 45    35, @f    1, 1000    f: 9, 13, 99, 4, 11, 1    1, 1000");
                g.Call("act_main");
                Assert.Equal((0, 1, 1), (w[357], w[351], w[99]));
                g.Call("esper_power_add", 200);
                Assert.Equal((0, 1), (w[357], w[351]));

                // Combos: 1000/15 opens counter 1, 1000/14 tags the last made actor with it (threshold
                // 2, multiplier 3); 1000/12 on that actor counts, and the second count scores 100 * 10 * 3.
                g.Script($@"
                    39, 1000, 13    9, 13, 64, 4, 11, 2    9, 13, 65, 4, 11, 3    39, 1000, 15
                    {MakeAt("combo", 2, (Score, 100))}    39, 1000, 14
                    39, 1000, 25    {Make(2)}    39, 1000, 26    39, 1000, 35    {Make(2)}    39, 1000, 36
                    1, 1000
                    combo: 39, 1000, 12    35, @hit    1, 1    4, @combo
                    hit: 9, 13, 99, 4, 11, 1    1, 1000
                    idle: 1, 1000");
                g.Call("act_main");
                int[] counters = g.Get<int[]>("xna_hentaiarr");
                // hentai packs counter 1 in the low half, threshold 2 in the next byte and
                // multiplier 3 in the top byte, which gives 0x03020001.
                Assert.Equal((1, 0x03020001, 100, 1), (w[63], g.aact[2].hentai, g.aact[2].score, counters[1]));
                Assert.Equal((1, 2), (g.aact[1].tmp1, g.aact[1].tmp2));
                Assert.Equal((0x00020001, 0x00020001), (g.aact[3].hentai, g.aact[4].hentai));
                g.Call("act_main");
                // The second count meets threshold 2, so the score becomes 100 * 10 * 3 = 3000.
                Assert.Equal((3000, 2, 1), (g.aact[2].score, counters[1], w[99]));
            });
        }
    }
}
