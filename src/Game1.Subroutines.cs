/*
 * Supplies the per-frame helpers that work on the actor table aact, the shared integer array
 * xna_workbuf and the sound request counters. Script opcodes step an actor's pc through seqbuf.
 * sub_target_lock turns the fixed-point offset between two actors into a 0–359 heading in
 * xna_workbuf[17], which sub_set_dir then converts into a velocity, and iwa_merikomi measures how
 * far a box overlaps actors of group 16. Sound works in two phases: se_play only counts requests
 * in se_number, se_play_go later plays each requested slot once, and se_clear resets the counts.
 * act_shokiyomikomi loads the textures and effect that act_blt needs, and act_blt collects the
 * visible actors, orders them by pos_z and draws each one as a number, a string, a laser or a
 * sprite-sheet frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace evsavia
{
    public partial class Game1 : Game
    {
        /// <summary>
        /// Per-slot sound request counts, filled by se_play and read by se_play_go; se_clear zeroes
        /// the first 64 entries, so the array needs at least that many.
        /// </summary>
        int[] se_number;
        /// <summary>
        /// List of actor indexes that act_blt rebuilds each frame and reorders by pos_z; a 0 entry
        /// ends the list, and the array must hold at least 2048 entries because act_blt clears that
        /// many.
        /// </summary>
        int[] xna_DrawAct;
        /// <summary>
        /// Strings that act_blt draws for actors whose sprite code is 4094, chosen by the actor's
        /// vel_x.
        /// </summary>
        string[] arr_grpmoji;

        /// <summary>
        /// Reads the two operands that follow the opcode at pc in seqbuf and moves pc past all
        /// three slots, so the actor's next instruction is expected at pc + 3.
        /// </summary>
        void asm_act_sujilabel(int actnum)
        {
            int i;
            int p;
            int m;
            int n;

            i = aact[actnum].pc;
            i++;
            p = seqbuf[i];
            i++;
            n = seqbuf[i];

            m = 0;

            if (m == 1)
            {
                aact[actnum].pc = (n /* >> 2 は　/4 と等価*/ ) / 4;
                return;
            }

            aact[actnum].pc = aact[actnum].pc + 3;
            return;
        }

        /// <summary>
        /// Consumes a twelve-slot instruction: the opcode at pc plus eleven operands at pc + 1
        /// through pc + 11, which are read into locals. Only the advance of pc by 12 changes state,
        /// so the next instruction must start right after the eleventh operand.
        /// </summary>
        void asm_act_mapset(int actnum)
        {
            int i;
            int p;
            int q;
            int n;
            int m;

            i = aact[actnum].pc;
            i++;
            p = seqbuf[i];
            i++;
            q = seqbuf[i];

            i++;
            n = seqbuf[i];

            i++;
            m = seqbuf[i];
            i++;
            m = seqbuf[i];
            i++;
            m = seqbuf[i];
            i++;
            m = seqbuf[i];
            i++;
            m = seqbuf[i];
            i++;
            m = seqbuf[i];
            i++;
            m = seqbuf[i];
            i++;
            m = seqbuf[i];
            i++;


            aact[actnum].pc = aact[actnum].pc + 12;
            return;
        }

        private void asm_sprite_init_dataset()
        {
        }

        private void asm_first_make()
        {
            ac_make(0, 0);
            return;
        }

        /// <summary>
        /// Computes the heading from actor actnum to the actor indexed by xna_extra_actp and stores
        /// it in xna_workbuf[17].
        /// </summary>
        private void sub_target_lock(int actnum)
        {
            int a, b, c, d;
            int x, y;
            int x1, y1;


            // Positions are fixed point with a 0x10000000 bias and 16 fraction bits: removing the
            // bias and shifting right by 16 gives whole pixels, so 0x10000000 + (200 << 16)
            // becomes 200.
            x = aact[xna_extra_actp].pos_x - 0x10000000;
            y = aact[xna_extra_actp].pos_y - 0x10000000;

            x >>= 16;
            y >>= 16;

            a = x;
            b = y;

            // Clamping to the 1280 by 720 area keeps the later table indexes non-negative and
            // bounded even when an actor is off screen.
            if (x < 0)
            {
                a = 0;
            }
            if (x > 1279)
            {
                a = 1279;
            }
            if (y < 0)
            {
                b = 0;
            }
            if (y > 719)
            {
                b = 719;
            }

            // Dividing by 8 shrinks the clamped range to 0–159 by 0–89, so the absolute
            // differences used to index table2048x2048 never exceed 159 and 89.
            a >>= 3;
            b >>= 3;

            x = aact[actnum].pos_x - 0x10000000;
            y = aact[actnum].pos_y - 0x10000000;

            x >>= 16;
            y >>= 16;

            x1 = x;
            y1 = y;

            if (x < 0)
            {
                x1 = 0;
            }
            if (x > 1279)
            {
                x1 = 1279;
            }
            if (y < 0)
            {
                y1 = 0;
            }
            if (y > 719)
            {
                y1 = 719;
            }

            x1 >>= 3;
            y1 >>= 3;

            /*		flag init		*/
            int dir_x = 1;
            int dir_y = 1;

            // c and d become the absolute per-axis distances while dir_x and dir_y keep the signs;
            // a zero difference counts as positive.
            c = a - x1;

            if (c < 0)
            {
                c = -c;
                dir_x = -1;
            }

            d = b - y1;

            if (d < 0)
            {
                d = -d;
                dir_y = -1;
            }

            // The result goes to xna_workbuf[17], which sub_set_dir reads as the heading; 0 is
            // screen right, 90 down, 180 left and 270 up.
            xna_workbuf[17] = table2048x2048[c, d];

            // The table gives a first-quadrant angle and the sign pair mirrors it: both positive
            // keeps it, negative y gives 360 minus it, negative x gives 180 minus it, and both
            // negative add 180. With the target 25 cells right and 25 cells toward smaller y, c =
            // 25, d = 25 and dir_y = -1, so the result is 360 minus table2048x2048[25, 25].
            if (dir_x == 1)
            {
                if (dir_y == 1)
                {
                    return;
                }
                else
                {
                    xna_workbuf[17] = 360 - xna_workbuf[17];
                }
            }
            else
            { /*		dir_x==-1		*/
                if (dir_y == 1)
                {
                    xna_workbuf[17] = 180 - xna_workbuf[17];
                }
                else
                {
                    xna_workbuf[17] = xna_workbuf[17] + 180;
                }
            }

            return;
        }


        /// <summary>
        /// Turns the heading in xna_workbuf[17] into vel_x and vel_y for actor actnum: the heading
        /// is folded to a reference angle, the magnitudes come from circle_x and circle_y at that
        /// angle, and xdir and ydir restore the signs.
        /// </summary>
        private void sub_set_dir(int actnum)
        {
            int a = 0;
            int circle_no1 = 0;
            int dir_x = 0;
            int dir_y = 0;
            int xdir = 0;
            int ydir = 0;

            /* 顔の正面が表示画面の上が 0 右９０度 下１８０度 左２７０度			*/

            /* madeinc	*/
            if (xna_workbuf[17] < 270)
            {
                // The branches undo sub_target_lock's mirroring: below 90 is used as is with both
                // signs positive, 90–179 uses 180 minus the heading with x negative, 180–269 uses
                // the heading minus 180 with both negative, and 270 and above use 360 minus it
                // with y negative. For 135 this gives a = 45, xdir = -1, ydir = 1.
                if (xna_workbuf[17] < 90)
                {
                    a = xna_workbuf[17];
                    xdir = 1;
                    circle_no1 = xna_workbuf[17];
                    ydir = 1;
                }
                else
                {
                    if (xna_workbuf[17] < 180)
                    {
                        a = 180 - xna_workbuf[17];
                        xdir = -1;
                        circle_no1 = 180 - xna_workbuf[17];
                        ydir = 1;
                    }
                    else
                    {
                        a = xna_workbuf[17] - 180;
                        xdir = -1;
                        circle_no1 = xna_workbuf[17] - 180;
                        ydir = -1;
                    }
                }
            }
            else
            {
                a = 360 - xna_workbuf[17];
                xdir = 1;
                circle_no1 = 360 - xna_workbuf[17];
                ydir = -1;
            }

            // These loops wrap an out-of-range heading into the tables' 0–359 index range; for a
            // heading of 500 the last branch gives -140, which becomes 220.
            while (a < 0)
            {
                a += 360;
            }

            while (a > 359)
            {
                a -= 360;
            }

            while (circle_no1 < 0)
            {
                circle_no1 += 360;
            }

            while (circle_no1 > 359)
            {
                circle_no1 -= 360;
            }

            /*		以下 madeinc				*/
            dir_x = circle_x[a];
            dir_y = circle_y[circle_no1];

            // a and circle_no1 always hold the same value, so both components come from one angle,
            // e.g. heading 135 gives vel_x = -circle_x[45] and vel_y = circle_y[45].
            aact[actnum].vel_x = dir_x * xdir;
            aact[actnum].vel_y = dir_y * ydir;

            return;
        }

        /// <summary>
        /// Returns how deep a box centred at (px, py) sinks into the first live group-16 actor with
        /// a non-zero hit_x on the side named by dir, or 0 when none overlaps. The hit sizes act as
        /// half-extents because they are summed and compared with the distance between centres. dir
        /// 8 finds actors at a smaller y, 2 at a larger y, 6 at a larger x and 4 at a smaller x;
        /// any other dir returns 0.
        /// </summary>
        private int iwa_merikomi(int px, int py, int my_hit_x, int my_hit_y, int dir)
        {
            int x, y, q;
            int x1, y1, hx, hy;
            int z1;
            int nn;

            x = px - 0x10000000;
            y = py - 0x10000000;

            x >>= 16;
            y >>= 16;

            // Actors are scanned from index 0 upward and the first overlap is returned, so when
            // several group-16 actors overlap only the lowest index is measured.
            for (nn = 0; nn < 2048; nn++)
            {
                if (aact[nn].kind != 0)
                {
                    /*		group		イワGR		*/
                    if (aact[nn].group == 16 && aact[nn].hit_x != 0)
                    {
                        x1 = aact[nn].pos_x - 0x10000000;
                        x1 >>= 16;
                        y1 = aact[nn].pos_y - 0x10000000;
                        y1 >>= 16;
                        hx = aact[nn].hit_x;
                        hy = aact[nn].hit_y;

                        /*		dir					*/
                        if (dir == 8)
                        {
                            // The x distance must be under the summed widths and y - y1 strictly
                            // between 0 and the summed heights; with hy 16, my_hit_y 8 and q 10
                            // the returned depth is 14.
                            q = x - x1;
                            if (q < 0)
                            {
                                q = -q;
                            }
                            if (q < (hx + my_hit_x))
                            {
                                q = y - y1;
                                if ((0 < q) && (q < (hy + my_hit_y)))
                                {
                                    z1 = (hy + my_hit_y) - q;
                                    return z1;
                                }
                            }
                        }
                        else
                        if (dir == 2)
                        {
                            // Same test with the y difference reversed, so only actors with a
                            // larger y than the box are found.
                            q = x - x1;
                            if (q < 0)
                            {
                                q = -q;
                            }
                            if (q < (hx + my_hit_x))
                            {
                                q = y1 - y;
                                if ((0 < q) && (q < (hy + my_hit_y)))
                                {
                                    z1 = (hy + my_hit_y) - q;
                                    return z1;
                                }
                            }
                        }
                        else
                        if (dir == 6)
                        {
                            // The horizontal cases swap the axes: the y distance must overlap, and
                            // x1 - x must be positive, so only actors on the larger-x side count.
                            q = y - y1;
                            if (q < 0)
                            {
                                q = -q;
                            }
                            if (q < (hy + my_hit_y))
                            {
                                q = x1 - x;
                                if ((0 < q) && (q < (hx + my_hit_x)))
                                {
                                    z1 = (hx + my_hit_x) - q;
                                    return z1;
                                }
                            }
                        }
                        else
                        if (dir == 4)
                        {
                            // Mirror of the previous case using x - x1, so only actors at a
                            // smaller x count; an exact centre match (q = 0) is ignored in all
                            // four cases.
                            q = y - y1;
                            if (q < 0)
                            {
                                q = -q;
                            }
                            if (q < (hy + my_hit_y))
                            {
                                q = x - x1;
                                if ((0 < q) && (q < hx + my_hit_x))
                                {
                                    z1 = (hx + my_hit_x) - q;
                                    return z1;
                                }
                            }
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Queues sound slot 16, which se_play_go plays through se_m_se7.
        /// </summary>
        private void se_damage()
        {
            se_play(16);

            return;
        }

        /// <summary>
        /// Lowers the count in xna_workbuf[31], never below 0, removes actor actnum through end and
        /// sets xna_next_flag.
        /// </summary>
        private void my_shot_end2(int actnum)
        {
            xna_workbuf[31]--;
            if (xna_workbuf[31] < 0) xna_workbuf[31] = 0;

            end(actnum);

            xna_next_flag = 1;
            return;
        }



        /// <summary>
        /// Applies one hit to the actor indexed by xna_extra_actp only while xna_workbuf[354] is 0;
        /// for any other value the method changes nothing.
        /// </summary>
        private void my_damage_sub()
        {
            if (xna_workbuf[354] == 0)
            {
                se_damage();
                aact[xna_extra_actp].hp--;
                xna_workbuf[21] = aact[xna_extra_actp].hp;
            }

            /* load[354]default1	*/
            if (xna_workbuf[354] == 0) /* ロータス	*/
            {
                // xna_workbuf[13] is set to 120 on every hit. xna_workbuf[29] becomes 5 only when
                // hp lands exactly on 0, so an hp already at or below 0 keeps falling without
                // setting it again.
                xna_workbuf[13] = 120;

                if (aact[xna_extra_actp].hp == 0)
                {
                    xna_workbuf[29] = 5;
                }
            }

            return;
        }

        /// <summary>
        /// Adds sc to xna_workbuf[11] with no bounds check; a negative sc lowers it and an int
        /// overflow wraps.
        /// </summary>
        private void add_score(int sc)
        {
            xna_workbuf[11] += sc;
            return;
        }

        /// <summary>
        /// Resets every request counter so the next frame starts with nothing queued; se_play_go
        /// does not clear the counts, so without this call a requested slot would play again on
        /// each se_play_go.
        /// </summary>
        private void se_clear()
        {
            int a = 0;

            for (; a < 64; a++)
            {
                se_number[a] = 0;
            }
            return;
        }

        /// <summary>
        /// Only records the request, so several callers in one frame can ask for the same sound;
        /// num must lie within se_number.
        /// </summary>
        private void se_play(int num)
        {
            se_number[num]++;
            return;
        }


        /// <summary>
        /// Plays each requested slot once whatever its count, so repeated requests in a frame
        /// collapse into one playback. Only slots 10–26 and 30–41 are mapped, and requests to other
        /// slots make no sound. Play takes volume, pitch and pan, so every sound plays at normal
        /// pitch, centred, at volume 0.5, except slots 12, 19, 21 and 22 at 0.3; an effect that is
        /// null is skipped.
        /// </summary>
        private void se_play_go()
        {
            if (se_number[10] != 0)
            {
                if (se_m_se1 != null) se_m_se1.Play(0.5f, 0, 0);
            }

            if (se_number[11] != 0)
            {
                if (se_m_se2 != null) se_m_se2.Play(0.5f, 0, 0);
            }

            /* 敵爆破					*/
            if (se_number[12] != 0)
            {
                if (se_m_se3 != null) se_m_se3.Play(0.3f, 0, 0);
            }


            if (se_number[13] != 0)
            {
                if (se_m_se4 != null) se_m_se4.Play(0.5f, 0, 0);
            }


            if (se_number[14] != 0)
            {
                if (se_m_se5 != null) se_m_se5.Play(0.5f, 0, 0);
            }

            if (se_number[15] != 0)
            {
                if (se_m_se6 != null) se_m_se6.Play(0.5f, 0, 0);
            }


            if (se_number[16] != 0)
            {
                if (se_m_se7 != null) se_m_se7.Play(0.5f, 0, 0);
            }


            if (se_number[17] != 0)
            {
                if (se_m_se8 != null) se_m_se8.Play(0.5f, 0, 0);
            }

            if (se_number[18] != 0)
            {
                if (se_m_se9 != null) se_m_se9.Play(0.5f, 0, 0);
            }

            if (se_number[19] != 0)
            {
                if (se_m_sea != null) se_m_sea.Play(0.3f, 0, 0);
            }


            if (se_number[20] != 0)
            {
                if (se_m_seb != null) se_m_seb.Play(0.5f, 0, 0);
            }


            if (se_number[21] != 0)
            {
                if (se_m_sec != null) se_m_sec.Play(0.3f, 0, 0);
            }


            if (se_number[22] != 0)
            {
                if (se_m_sed != null) se_m_sed.Play(0.3f, 0, 0);
            }


            if (se_number[23] != 0)
            {
                if (se_m_see != null) se_m_see.Play(0.5f, 0, 0);
            }


            if (se_number[24] != 0)
            {
                if (se_m_sef != null) se_m_sef.Play(0.5f, 0, 0);
            }


            if (se_number[25] != 0)
            {
                if (se_m_seg != null) se_m_seg.Play(0.5f, 0, 0);
            }


            if (se_number[26] != 0)
            {
                if (se_m_seh != null) se_m_seh.Play(0.5f, 0, 0);
            }

            if (se_number[30] != 0)
            {
                if (se_m_se_new1 != null) se_m_se_new1.Play(0.5f, 0, 0);
            }


            if (se_number[31] != 0)
            {
                if (se_m_se_new2 != null) se_m_se_new2.Play(0.5f, 0, 0);
            }

            if (se_number[32] != 0)
            {
                if (se_m_se_new3 != null) se_m_se_new3.Play(0.5f, 0, 0);
            }


            if (se_number[33] != 0)
            {
                if (se_m_se_new4 != null) se_m_se_new4.Play(0.5f, 0, 0);
            }


            if (se_number[34] != 0)
            {
                if (se_m_se_new5 != null) se_m_se_new5.Play(0.5f, 0, 0);
            }

            if (se_number[35] != 0)
            {
                if (se_r_01 != null) se_r_01.Play(0.5f, 0, 0);
            }

            if (se_number[36] != 0)
            {
                if (se_r_02 != null) se_r_02.Play(0.5f, 0, 0);
            }

            if (se_number[37] != 0)
            {
                if (se_r_03 != null) se_r_03.Play(0.5f, 0, 0);
            }

            if (se_number[38] != 0)
            {
                if (se_r_04 != null) se_r_04.Play(0.5f, 0, 0);
            }

            if (se_number[39] != 0)
            {
                if (se_r_05 != null) se_r_05.Play(0.5f, 0, 0);
            }

            if (se_number[40] != 0)
            {
                if (se_r_06 != null) se_r_06.Play(0.5f, 0, 0);
            }

            if (se_number[41] != 0)
            {
                if (se_r_07 != null) se_r_07.Play(0.5f, 0, 0);
            }

            return;
        }

        /// <summary>
        /// Steps xna_workbuf[49] down one level along 7, 6, 5, 4, 2, 0; each match returns at once,
        /// so one call lowers it by a single step. The values 0, 1, 3 and anything else are left
        /// unchanged.
        /// </summary>
        private void power_downdown()
        {
            if (xna_workbuf[49] == 2)
            {
                xna_workbuf[49] = 0;
                return;
            }

            if (xna_workbuf[49] == 4)
            {
                xna_workbuf[49] = 2;
                return;
            }

            if (xna_workbuf[49] == 5)
            {
                xna_workbuf[49] = 4;
                return;
            }

            if (xna_workbuf[49] == 6)
            {
                xna_workbuf[49] = 5;
                return;
            }

            if (xna_workbuf[49] == 7)
            {
                xna_workbuf[49] = 6;
                return;
            }
        }


        /// <summary>
        /// Adds plus to xna_workbuf[357]; when that exceeds xna_workbuf[365] it restarts at 0 and
        /// xna_workbuf[351] gains one, then [351] is clamped to the range 0 to xna_workbuf[352].
        /// </summary>
        private void esper_power_add(int plus)
        {
            xna_workbuf[357] += plus;

            // With [357] = 90, [365] = 100 and plus = 15, the sum 105 exceeds the limit, so [357]
            // becomes 0 and the excess 5 is dropped; at most one increment happens per call
            // however large plus is.
            if (xna_workbuf[357] > xna_workbuf[365])
            {
                xna_workbuf[357] = 0;
                xna_workbuf[351]++;
            }

            // The clamp runs on every call, so a [351] above [352] or below 0 is pulled back into
            // range even when no increment happened.
            if (xna_workbuf[351] > xna_workbuf[352])
            {
                xna_workbuf[351] = xna_workbuf[352];
            }

            if (xna_workbuf[351] < 0)
            {
                xna_workbuf[351] = 0;
            }
        }

        private void act_shokika()
        {
            act_init();

            return;
        }

        /*	prm_t				*/
        private void act_shokiyomikomi(int mode)
        {
            // Only mode 2 loads anything; other modes return without touching content. act_blt
            // draws texture[SP_P] for whatever slot the sprite data names, so the slots loaded
            // here (0 and 2–24, slot 1 is not set) must be filled before drawing, and
            // yurayuraEffect and yurayuraTexture must exist before any actor with toumei 999 is
            // drawn.
            switch (mode)
            {
                case 2:
                    // ContentManager caches assets by name, so calling again with mode 2 returns
                    // the objects already loaded rather than reading them a second time.
                    yurayuraTexture = Content.Load<Texture2D>("waterfall");

                    yurayuraEffect = Content.Load<Effect>("yura");
                    texture[0] = Content.Load<Texture2D>("png_r_title"); /*	title	*/
                    texture[2] = Content.Load<Texture2D>("png_r_select"); /*	select	*/
                    texture[3] = Content.Load<Texture2D>("png_r_game"); /*	GAME	*/
                    texture[4] = Content.Load<Texture2D>("png_r_game_chr"); /*	chr	*/
                    texture[5] = Content.Load<Texture2D>("png_r_result"); /*	RESULT	*/
                    texture[6] = Content.Load<Texture2D>("png_480x720_01"); /*	480x720	*/
                    texture[7] = Content.Load<Texture2D>("png_480x720_02"); /*	480x720	*/
                    texture[9] = Content.Load<Texture2D>("png_clearbig"); /*	clear + start	*/
                    texture[8] = Content.Load<Texture2D>("png_startbig"); /*	start	*/
                    texture[10] = Content.Load<Texture2D>("png_pause"); /*	pause	*/
                    texture[11] = Content.Load<Texture2D>("png_power"); /*	power	*/
                    texture[12] = Content.Load<Texture2D>("png1280_ending"); /*	ending	*/
                    texture[13] = Content.Load<Texture2D>("png_timeup"); /*	timeup	*/
                    texture[14] = Content.Load<Texture2D>("png_logo"); /*	logo	*/
                    texture[15] = Content.Load<Texture2D>("png_game_bg01"); /*	bg1	--*/
                    texture[16] = Content.Load<Texture2D>("png_game_bg03"); /*	bg3	button*/
                    texture[17] = Content.Load<Texture2D>("png_game_bg04"); /*	bg4	timer*/
                    texture[18] = Content.Load<Texture2D>("png_game_bg05"); /*	bg5	score*/
                    texture[19] = Content.Load<Texture2D>("png_game_bg06"); /*	bg6	score*/
                    texture[20] = Content.Load<Texture2D>("png_game_bg07"); /*	bg7	score*/
                    texture[21] = Content.Load<Texture2D>("png_game_bg08"); /*	bg8	score*/
                    texture[22] = Content.Load<Texture2D>("png_game_bg09"); /*	bg9	score*/
                    texture[23] = Content.Load<Texture2D>("png_game_bg10"); /*	bg10	score*/
                    texture[24] = Content.Load<Texture2D>("png_1280x720"); /*	$1280x720image*/
                    break;
                default:
                    break;
            }

            return;
        }

        private void act_main()
        {
            act_exe();
            return;
        }

        /// <summary>
        /// Draws every visible actor for one frame into spBatch; gameTime is used only to move the
        /// water displacement effect.
        /// </summary>
        private void act_blt(int put_mode, GameTime gameTime)
        {
            Rectangle srcRect = new Rectangle(32, 32, 0, 0);

            int zz, mm, dd, control, kk, tt;
            int j, l, m, n, x1, y1;

            int ne, na, nb;
            int SP_P, SP_X, SP_Y, SP_XS, SP_YS, SP_XH, SP_YH;
            int i;
            byte toumei;
            Rectangle destRect;

            destRect = new Rectangle(32, 32, 0, 0);

            toumei = 255;

            /*		ソートデータ作成			*/
            /*		struct							*/
            n = 0;

            // The list is cleared first because the later loops stop at the first 0 entry, which
            // marks its end.
            for (m = 0; m < 2048; m++)
            {
                xna_DrawAct[m] = 0;
            }

            // An actor is listed when it is live (kind non-zero), has put_flag set and its group's
            // xna_ActControl entry has the bit of value 4 clear; setting that bit hides the whole
            // group.
            for (m = 0; m < 2048; m++)
            {
                if (aact[m].kind != 0)
                {
                    if (aact[m].put_flag != 0)
                    {
                        control = xna_ActControl[aact[m].group];
                        control &= 4;

                        if (control == 0)
                        {
                            xna_DrawAct[n] = m;
                            n++;
                        }
                    }
                }
            }

            if (n != 0)
            {
                // Insertion sort by descending pos_z: larger pos_z moves to the front and is drawn
                // first, so lower pos_z ends up on top. The strict comparison keeps actors with
                // equal pos_z in index order; z values 5, 9, 7 end up as 9, 7, 5.
                for (m = 1; xna_DrawAct[m] != 0; m++)
                {
                    j = xna_DrawAct[m];
                    l = m - 1;

                    while (l >= 0 && (aact[xna_DrawAct[l]].pos_z < aact[j].pos_z))
                    {
                        xna_DrawAct[l + 1] = xna_DrawAct[l];
                        l--;
                    }

                    xna_DrawAct[l + 1] = j;
                }

                /*		末端データ検出				*/

                for (zz = 0; xna_DrawAct[zz] != 0; zz++)
                {
                    i = xna_DrawAct[zz];
                    j = aact[i].sprite;		/*	addr	*/
                    // Positions use the same biased 16.16 fixed point as elsewhere, so x1 and y1
                    // are whole pixels.
                    kk = aact[i].pos_x;	/*	x	*/
                    kk -= 0x10000000;
                    kk >>= 16;
                    x1 = kk;
                    kk = aact[i].pos_y;	/*	y	*/
                    kk -= 0x10000000;
                    kk >>= 16;
                    y1 = kk;

                    // Sprite codes 65534, 4096 and 4097 draw a number instead of a frame: for 4096
                    // vel_x is the value itself, for the other two vel_x is an index into
                    // xna_workbuf, so the display follows that entry as it changes.
                    if (j == 65534 || j == 4096 || j == 4097)
                    { /*	suuji	*/
                        if (j == 4096)
                        {
                            ne = aact[i].vel_x;
                        }
                        else
                        {
                            ne = xna_workbuf[aact[i].vel_x];
                        }

                        // vel_y selects the digit style: 99 uses the 64x64 digits, 0 the 32x32
                        // ones, and any other value the 8x16 digits with vel_y - 1 passed on, so
                        // vel_y 1 passes 0.
                        na = aact[i].vel_y;

                        /*	数字の種類：	0:32x32 1:8x16 99:64x64	*/
                        if (na == 99)
                        {
                            spr_suuji_put64x64(ne, x1, y1);
                        }
                        else
                        if (na != 0)
                        {
                            spr_suuji_put8x16(ne, x1, y1, na - 1);
                        }
                        else
                        {
                            spr_suuji_put(ne, x1, y1);
                        }
                        continue;
                    }

                    /*	moji	*/
                    if (j == 4094)
                    { /*	MOJIRETU	*/
                        // For code 4094, vel_x picks the entry in arr_grpmoji and vel_y is passed
                        // to spr_moji_put as its last argument.
                        na = aact[i].vel_x;
                        nb = aact[i].vel_y;
                        spr_moji_put(arr_grpmoji[na], x1, y1, nb);
                        continue;
                    }
                    /*	レーザーズ	*/
                    if (j == 4101)
                    { /*	LASER	*/
                        // For code 4101, tmp4 holds a biased fixed-point y whose pixel distance
                        // below the actor becomes the length, capped at tmp1, while tmp2 is passed
                        // as mm. With tmp4 at pixel 500, y1 at 200 and tmp1 at 256, the length 300
                        // is capped to 256.
                        tt = aact[i].tmp4;
                        tt -= 0x10000000;
                        tt >>= 16;
                        tt -= y1;
                        if (tt > aact[i].tmp1)
                        {
                            tt = aact[i].tmp1;
                        }
                        mm = aact[i].tmp2;
                        laser_put(3, x1, y1, 0x278, 0, mm, tt);
                        continue;
                    }
                    else
                    {
                        /*	コマ分割	*/
                        dd = aact[i].sprite;

                        // Each sprite record takes 8 ints in xna_spritedata_buf, so sprite n
                        // starts at n * 8; the first seven are read as texture slot, source x,
                        // source y, width, height and hotspot x and y.
                        dd <<= 3;

                        SP_P = xna_spritedata_buf[dd++];
                        SP_X = xna_spritedata_buf[dd++];
                        SP_Y = xna_spritedata_buf[dd++];
                        SP_XS = xna_spritedata_buf[dd++];
                        SP_YS = xna_spritedata_buf[dd++];
                        SP_XH = xna_spritedata_buf[dd++];
                        SP_YH = xna_spritedata_buf[dd];

                        srcRect.X = SP_X;
                        srcRect.Y = SP_Y;
                        srcRect.Width = SP_XS;
                        srcRect.Height = SP_YS;

                        // toumei 999 selects the water-effect path at full alpha, and 31 is also
                        // treated as fully opaque. Other values are cast to byte, which in C#'s
                        // default unchecked context keeps only the low 8 bits, so 300 would become
                        // 44.
                        if (aact[i].toumei == 999)
                        {
                            toumei = 255;
                        }
                        else
                        {
                            if (aact[i].toumei != 31)
                            {
                                toumei = (byte)aact[i].toumei;
                            }
                            else
                            {
                                toumei = 255;
                            }
                        }

                        /*		描画位置		*/
                        x1 -= SP_XH;
                        y1 -= SP_YH;

                        Vector2 pos = new Vector2(x1, y1);

                        // destRect is the frame's top-left box (actor position minus hotspot) at
                        // unscaled size; only the water-effect path uses it, so that path ignores
                        // zoom, rotation and mirroring.
                        destRect.X = x1;
                        destRect.Y = y1;
                        destRect.Width = SP_XS;
                        destRect.Height = SP_YS;

                        if (aact[i].toumei != 999)
                        {
                            float angle_rad;

                            // Drawing at start with this origin puts the hotspot on the actor
                            // position and makes rotation, scaling and mirroring pivot around it;
                            // start adds back the hotspot that was subtracted from x1 and y1.
                            Vector2 offset = new Vector2(SP_XH, SP_YH);

                            SpriteEffects mirror = SpriteEffects.None;

                            int zoom;
                            float rate;

                            // zoom_x is a percentage with 0 meaning unscaled: 150 gives a rate of
                            // 1.5, and that one rate scales both axes.
                            zoom = aact[i].zoom_x;
                            if (zoom != 0)
                            {
                                rate = zoom / 100f;
                            }
                            else
                            {
                                rate = 1f;
                            }

                            int zoom_y;
                            zoom_y = aact[i].zoom_y;
                            // zoom_y serves as a mirror flag here: 1 flips horizontally, 2 flips
                            // vertically, and any other value draws unflipped.
                            if (zoom_y == 1)
                            {
                                mirror = SpriteEffects.FlipHorizontally;
                            }
                            else
                            if (zoom_y == 2)
                            {
                                mirror = SpriteEffects.FlipVertically;
                            }
                            // kaiten is in degrees, while SpriteBatch.Draw expects radians.
                            angle_rad = MathHelper.ToRadians(aact[i].kaiten);

                            // 注目地点に画像の中心をあわせます
                            Vector2 start = new Vector2(x1 + SP_XH, y1 + SP_YH);

                            // 画像の表示
                            if (aact[i].pal > 0)
                            {
                                // The sign of pal picks the tint: positive multiplies the frame by
                                // pure red, negative by pure blue, and zero by white, which leaves
                                // its colours unchanged; toumei supplies the alpha in all three.
                                spBatch.Draw(texture[SP_P], start, srcRect, new Color(255, 0, 0, (int)toumei), angle_rad, offset, rate, mirror, 0f);
                            }
                            else
                            if (aact[i].pal < 0)
                            {
                                spBatch.Draw(texture[SP_P], start, srcRect, new Color(0, 0, 255, (int)toumei), angle_rad, offset, rate, mirror, 0f);
                            }
                            else
                            {
                                spBatch.Draw(texture[SP_P], start, srcRect, new Color(255, 255, 255, (int)toumei), angle_rad, offset, rate, mirror, 0f);
                            }
                        }



                        // A SpriteBatch takes its effect at Begin, so the current batch is ended,
                        // the frame is drawn in its own batch with yurayuraEffect, and a Deferred,
                        // non-premultiplied batch is begun again so the remaining actors keep
                        // drawing in list order.
                        if (aact[i].toumei == 999)
                        {
                            /*		反射用	いったん終わりにする	*/
                            spBatch.End();

                            // This is the way we apply new effect parameters. In this case, we want
                            // our new bitmap to look as if it is moving through a creek formed by the
                            // water texture.  We will do this by offsetting the lookup into the water
                            // texture ever so slightly.  This will create the effect of something moving,
                            // rippling over other objects.
                            yurayuraEffect.Parameters["DisplacementScroll"].SetValue(MoveInCircle(gameTime, 0.2f /* 回転速度 原作では１ */));

                            // SpriteBatch binds only the sprite texture to slot 0, so the water
                            // texture is placed in slot 1 where the effect can sample it.
                            GraphicsDevice.Textures[1] = yurayuraTexture;

                            spBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, yurayuraEffect);

                            spBatch.Draw(texture[SP_P], destRect, srcRect, new Color(255, 255, 255, (int)toumei));

                            spBatch.End();

                            spBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                        }
                    }
                }
            }
            return;
        }

        /*---------地形判定 !!!---------*/
        private int get_mapchipdata(int x, int y)
        {
            // Negative chip coordinates are out of range and give 0; the range check treats the
            // map as row-major with 20 chips per row and 12000 cells in all.
            int w = 0;

            /*		範囲外		*/
            if (x < 0)
            {
                return 0;
            }

            /*		範囲外		*/
            if (y < 0)
            {
                return 0;
            }

            if ((y * 20) + x < 12000)
            {
                w = 0;
            }

            return w;
        }

        /*---------敵配置地形判定 !!!---------*/
        private int get_enemychipdata(int x, int y)
        {
            // Uses the same range rules as get_mapchipdata; a cell value of 255 is reported as 0.
            int w = 0;

            /*		範囲外		*/
            if (x < 0)
            {
                return 0;
            }

            /*		範囲外		*/
            if (y < 0)
            {
                return 0;
            }

            if ((y * 20) + x < 12000)
            {
                w = 0;

                if (w == 255)
                {
                    w = 0;
                }
            }

            return w;
        }

    }
}
