/*
 * Exercises the script machine: text loading, making, waiting, jumping and ending actors, each
 * actor's animation thread, calc and if operators, pad tests, gosub, setsys and getsys, group
 * control, and the hit test behind the flag jump. Scripts go in through Script, run with Frames or
 * act_main, and are read back through aact and work slots.
 */
using Xunit;
using static evsavia.Tests.TestGame;

namespace evsavia.Tests
{
    public class ScriptTests
    {
        [Fact]
        public void ScriptFilesLoadAsWordsLinesAndTables()
        {
            Run(g =>
            {
                // Words split on commas and whitespace and keep their signs, while // drops the
                // rest of a line, so 7, 8, 9 and 6 never appear.
                Assert.Equal(new[] { 1, -2, 3, 40, 5 }, (int[])g.Call("parse_int_words", "1, -2 3 // 7, 8\n\t40,5//9\r\n// 6\n"));
                Assert.Equal(new[] { 36, 1, 4, 0, 0, 32, 32, 16, 16, 6, 2, 88 }, DefaultScript[..12]);
                Assert.Equal("SCRIPT STRING 0", g.Get<string[]>("arr_grpmoji")[0]);
                Assert.Equal(new[] { 1, 2, 3 }, g.Get<int[]>("xna_arr_enemy_kind"));
                Assert.Equal(new[] { 10, 20, 30 }, g.Get<int[]>("xna_arr_enemy_x"));
                Assert.Equal(new[] { 5, 10, 15 }, g.Get<int[]>("xna_arr_enemy_y"));
                Assert.Equal(10, g.Get<int[]>("bg_sprite_arr").Length);
            });
        }

        [Fact]
        public void ActorsAreMadeWaitJumpEndAndAnimateOnASecondThread()
        {
            Run(g =>
            {
                // The kid adds 1 to tmp1 and waits 3 frames, while its animation thread adds 1 to
                // tmp2 every frame. After 1, 3 and 4 frames, tmp1 reads 1, 1, 2 and tmp2 reads 1,
                // 3, 4. On frame 7 tmp1 reaches 3, the if with operator 6 jumps to done, and 2
                // ends the kid, whose tmp2 then reads 0.
                g.Script(@"
                    6, 3, @kid    1, 1000    2
                    kid: 22, @anim
                    loop: 9, 12, 21, 3, 11, 1    15, 12, 21, 6, 11, 3, @done    1, 3    4, @loop
                    done: 2
                    anim: 9, 12, 27, 3, 11, 1    1, 1    4, @anim");
                g.Frames(1);
                Assert.Equal(2, g.Work()[1]);
                Assert.Equal(3, g.aact[2].group);
                Assert.Equal((1, 1), (g.aact[2].tmp1, g.aact[2].tmp2));
                g.Frames(2);
                Assert.Equal((1, 3), (g.aact[2].tmp1, g.aact[2].tmp2));
                g.Frames(1);
                Assert.Equal((2, 4), (g.aact[2].tmp1, g.aact[2].tmp2));
                g.Frames(3);
                Assert.Equal(0, g.aact[2].kind);
                Assert.Equal(0, g.aact[2].tmp2);
                Assert.Equal(1, g.Work()[1]);
                Assert.Equal(2, g.Work()[2]);

                // An animation thread may end its actor while the main thread waits; an actor made
                // into the freed slot then starts on its first frame.
                g.Script(@"
                    6, 3, @kid    1, 2    6, 3, @fresh    1, 1000
                    kid: 22, @anim    1, 1000
                    anim: 2
                    fresh: 9, 12, 21, 4, 11, 5    1, 1000");
                // The kid ends during frame 1. After the root's 2 frame wait, fresh takes slot 2
                // and writes 5 into tmp1 at once.
                g.Frames(1);
                Assert.Equal(0, g.aact[2].kind);
                g.Frames(2);
                Assert.Equal((1, 5), (g.aact[2].kind, g.aact[2].tmp1));

                // An opcode with no effect ends the actor's turn on that word; the frame goes on.
                g.Script("5");
                // pc staying at 0 means the actor meets the same word again on its next turn.
                g.Call("sub_func_switch", 1);
                Assert.Equal((1, 0), (g.Get<int>("xna_next_flag"), g.aact[1].pc));
                g.Script(@"
                    6, 3, @kid    5
                    kid: 9, 12, 21, 3, 11, 1    1, 1    4, @kid");
                // The root sits on word 3, the 5, every frame, while the kid still runs each
                // frame, so tmp1 reaches 3.
                g.Frames(3);
                Assert.Equal((3, 3), (g.aact[1].pc, g.aact[2].tmp1));
            });
        }

        [Fact]
        public void CalcAndIfHandleEachOperator()
        {
            Run(g =>
            {
                // calc: 9, dest kind, field, op, src kind, value; if: 15, kind, field, op, kind, value, target.
                g.Script(@"
                    9, 13, 100, 4, 11, 7     9, 13, 100, 3, 11, 5
                    9, 13, 101, 4, 11, 12    9, 13, 101, 18, 11, 2
                    9, 13, 102, 4, 11, 6     9, 13, 102, 19, 11, 7
                    9, 13, 103, 4, 11, 3     9, 13, 103, 20, 11, 4
                    9, 13, 104, 4, 11, 48    9, 13, 104, 21, 11, 4
                    9, 13, 105, 4, 11, 47    9, 13, 105, 22, 11, 5
                    9, 13, 106, 4, 11, 47    9, 13, 106, 22, 11, 0
                    9, 13, 107, 4, 11, 12    9, 13, 107, 9, 11, 10
                    9, 13, 108, 4, 11, 9     9, 13, 108, 5, 11, 1    9, 13, 108, 7, 11, 1    9, 13, 108, 8, 11, 1    9, 13, 108, 10, 11, 1
                    9, 13, 109, 6, 11, 2147483647
                    9, 13, 110, 4, 11, 1073741824
                    9, 12, 21, 4, 13, 101    9, 13, 111, 4, 12, 21
                    15, 13, 101, 5, 11, 10, @t1    4, @n1    t1: 9, 13, 120, 4, 11, 1
                    n1: 15, 13, 101, 6, 11, 10, @t2    4, @n2    t2: 9, 13, 121, 4, 11, 1
                    n2: 15, 13, 101, 7, 11, 9, @t3    4, @n3    t3: 9, 13, 122, 4, 11, 1
                    n3: 15, 13, 101, 8, 11, 9, @t4    4, @n4    t4: 9, 13, 123, 4, 11, 1
                    n4: 15, 13, 101, 9, 11, 5, @t5    4, @n5    t5: 9, 13, 124, 4, 11, 1
                    n5: 15, 13, 101, 10, 11, 0, @t6    4, @n6    t6: 9, 13, 125, 4, 11, 1
                    n6: 15, 13, 101, 11, 11, 10, @t7    4, @n7    t7: 9, 13, 126, 4, 11, 1
                    n7: 1, 1000");
                g.Frames(1);
                int[] w = g.Work();
                Assert.Equal(new[] { 12, 10, 42, 48, 3, 9, 0, 8, 9, -1, -1073741824, 10 }, w[100..112]);
                Assert.Equal(new[] { 0, 1, 1, 0, 0, 1, 0 }, w[120..127]);
            });
        }

        [Fact]
        public void PadTestsHeldPressedAndRepeatedBits()
        {
            Run(g =>
            {
                g.Script(@"
                    16, 1, 0, @held     4, @p2    held: 9, 13, 100, 4, 11, 1
                    p2: 16, 2, 1, @pressed    4, @p3    pressed: 9, 13, 101, 4, 11, 1
                    p3: 16, 4, 3, @repeated    4, @p4    repeated: 9, 13, 102, 4, 11, 1
                    p4: 16, 8, 2, @mode2    4, @idle    mode2: 9, 13, 103, 4, 11, 1
                    idle: 1, 1000");
                // Cont, Trg and keyRep are worked out from the devices in Update, so the actor
                // machine is run on its own here with the bits set by hand.
                g.Set("Cont", 2 | 8);
                g.Set("Trg", 4 | 8);
                g.Set("keyRep", 1 | 8);
                // On the first pass each test's bit is set only in the other words, so no branch
                // is taken; mode 2 stays 0 even with bit 8 set in all three.
                g.Call("act_main");
                Assert.Equal(new[] { 0, 0, 0, 0 }, g.Work()[100..104]);
                // act_init restarts the root so the script runs again from the top.
                g.Call("act_init");
                g.Set("Cont", 1);
                g.Set("Trg", 2);
                g.Set("keyRep", 4);
                g.Call("act_main");
                Assert.Equal(new[] { 1, 1, 1, 0 }, g.Work()[100..104]);
            });
        }

        [Fact]
        public void GosubReturnsAndSetsysGetsysKeepAnActor()
        {
            Run(g =>
            {
                // 32, 3 stores the first made actor in sys slot 3, and 33, 3 makes it current
                // again after a second actor is made, so the kind 15 write of 77 lands in aact[2],
                // not aact[3]. 25 calls sub, whose 26 returns to the word after the call, so slots
                // 100 and 101 are both set.
                g.Script(@"
                    6, 4, @other    32, 3    6, 4, @other    33, 3
                    9, 15, 21, 4, 11, 77
                    25, @sub    9, 13, 101, 4, 11, 1    1, 1000
                    sub: 9, 13, 100, 4, 11, 1    26
                    other: 1, 1000");
                g.Frames(1);
                Assert.Equal(2, g.Get<int[]>("xna_sys_act")[3]);
                Assert.Equal((77, 0), (g.aact[2].tmp1, g.aact[3].tmp1));
                Assert.Equal((1, 1), (g.Work()[100], g.Work()[101]));
            });
        }

        [Fact]
        public void PauseStopsHidesResumesAndRemovesAGroup()
        {
            Run(g =>
            {
                g.Script(@"
                    6, 5, @count    6, 5, @count    1, 2
                    29, 1, 5    1, 2
                    29, 4, 5    1, 2
                    29, 0, 5    1, 2
                    29, 2, 5    1, 1000
                    count: 9, 12, 21, 3, 11, 1    1, 1    4, @count");
                int[] control = g.Get<int[]>("xna_ActControl");
                // The root runs before its counters, so state 1 set on frame 3 holds them at 2
                // through frame 4. State 4 still lets them count to 4 and state 0 to 6. State 2 on
                // frame 9 removes group 5, leaving one actor and control back at 0.
                g.Frames(2);
                Assert.Equal((2, 2), (g.aact[2].tmp1, g.aact[3].tmp1));
                g.Frames(2);
                Assert.Equal(1, control[5]);
                Assert.Equal((2, 2), (g.aact[2].tmp1, g.aact[3].tmp1));
                g.Frames(2);
                Assert.Equal(4, control[5]);
                Assert.Equal((4, 4), (g.aact[2].tmp1, g.aact[3].tmp1));
                g.Frames(2);
                Assert.Equal((6, 6), (g.aact[2].tmp1, g.aact[3].tmp1));
                g.Frames(1);
                Assert.Equal((0, 0), (g.aact[2].kind, g.aact[3].kind));
                Assert.Equal(1, g.aact[1].kind);
                Assert.Equal(1, g.Work()[1]);
                Assert.Equal(0, control[5]);
            });
        }

        [Fact]
        public void HitcheckSetsTheFlagThatFlgjumpTakes()
        {
            Run(g =>
            {
                // The root actor at (100, 100) with a 10x10 box tests a target in group 7: box hit
                // at (112, 112), box miss at (117, 100), circle miss at (112, 112), circle hit at (110, 110).
                g.Script($@"
                    9, 12, 3, 4, 11, {P(100)}    9, 12, 4, 4, 11, {P(100)}    9, 12, 13, 4, 11, 10    9, 12, 14, 4, 11, 10
                    6, 7, @target
                    9, 15, 3, 4, 11, {P(112)}    9, 15, 4, 4, 11, {P(112)}    9, 15, 13, 4, 11, 6    9, 15, 14, 4, 11, 6
                    34, 7    35, @h1    4, @n1    h1: 9, 13, 100, 4, 11, 1
                    n1: 9, 15, 3, 4, 11, {P(117)}    9, 15, 4, 4, 11, {P(100)}
                    34, 7    35, @h2    4, @n2    h2: 9, 13, 101, 4, 11, 1
                    n2: 9, 15, 3, 4, 11, {P(112)}    9, 15, 4, 4, 11, {P(112)}    9, 15, 14, 4, 11, 999
                    34, 7    35, @h3    4, @n3    h3: 9, 13, 102, 4, 11, 1
                    n3: 9, 15, 3, 4, 11, {P(110)}    9, 15, 4, 4, 11, {P(110)}
                    34, 7    35, @h4    4, @n4    h4: 9, 13, 103, 4, 11, 1
                    n4: 1, 1000
                    target: 1, 1000");
                g.Frames(1);
                Assert.Equal(new[] { 1, 0, 0, 1 }, g.Work()[100..104]);
            });
        }
    }
}
