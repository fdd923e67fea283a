/*
 * Runs one script command for the actor at index actnum. It reads two operands from seqbuf just
 * after aact[actnum].pc: opno selects a group (300, 600, 700, 1000, 2000 or 10000) and opno2
 * selects a handler within it, after which pc moves on by 3. Handlers move actors, test contact
 * through asm_act_hit_group and related helpers, pass hp between actors as damage, add score,
 * choose sprites, play music and sounds, and read and write numbered slots in xna_workbuf that
 * later commands read. Positions and velocities are 16.16 fixed point, and a position of p pixels
 * is stored as (p + 4096) << 16. Commands that answer a question report it in xna_global_flag, and
 * xna_extra_actp names the second actor for commands that act on two.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO.IsolatedStorage;
namespace evsavia
{
    public partial class Game1:Game
	{ 
    /// <summary>
    /// A command takes three seqbuf entries starting at aact[actnum].pc, with opno at pc+1 and
    /// opno2 at pc+2. The same opno2 number means different things under different groups. The
    /// groups are separate if statements, so an unmatched pair does nothing except advance pc.
    /// Handlers that answer a question first clear xna_global_flag to 0 and set it to 1 on success,
    /// so after the call the flag holds that command's answer.
    /// </summary>
    private void asm_act_meirei2(int actnum) {
        // work first reads the two operands and is then scratch for the commands below. The stored
        // aact[actnum].pc is only advanced by the final += 3.
        int work = aact[actnum].pc;

        work++;
        int opno = seqbuf[work];
        work++;

        int opno2 = seqbuf[work];

        // Group 300 handles scaling and a move-and-check step. Under opno2 2 or 3 the actor can be
        // ended here; the method then returns early with xna_next_flag set, and pc is left
        // unadvanced because the final += 3 is skipped.
        if (opno == 300)
        {
            if (opno2 == 100)//変身演出出現
            {
                // Work slots 250 and 251 go straight to scalechange, so they must be filled before
                // this command runs.
                scalechange(xna_workbuf[250], xna_workbuf[251]);
            }
            // opno2 2 moves by velocity first and 3 skips the move; both then run the same
            // off-screen and hit checks.
            if (opno2 == 2 || opno2 == 3)
            {
                if (opno2 == 2)
                {
                    aact[actnum].pos_x += aact[actnum].vel_x;
                    aact[actnum].pos_y += aact[actnum].vel_y;
                }
                //画面から出たら消滅
                if (aact[actnum].pos_x < (0 - 320) * 65536 + 4096 * 65536)
                {
                    // A position of p pixels is stored as (p + 4096) << 16, so these four tests
                    // remove the actor once it is more than 320 pixels beyond any edge of the 1280
                    // by 720 area. For example, x = -321 pixels is 3775 << 16, which is below the
                    // 3776 << 16 limit.
                    end(actnum);

                    //消えた判定をして次へ飛ばす
                    xna_next_flag = 1;
                    // Returning here skips the hit tests and the pc += 3, so an ended actor's pc
                    // is not advanced.
                    return;
                }
                if (aact[actnum].pos_x > (1280 + 320) * 65536 + 4096 * 65536)
                {
                    end(actnum);

                    //消えた判定をして次へ飛ばす
                    xna_next_flag = 1;
                    return;
                }
                if (aact[actnum].pos_y < (0 - 320) * 65536 + 4096 * 65536)
                {
                    end(actnum);

                    //消えた判定をして次へ飛ばす
                    xna_next_flag = 1;
                    return;
                }
                if (aact[actnum].pos_y > (720 + 320) * 65536 + 4096 * 65536)
                {
                    end(actnum);

                    //消えた判定をして次へ飛ばす
                    xna_next_flag = 1;
                    return;
                }

                // Slot 13 gates the group 1 check: my_damage_sub is called only while slot 13 is
                // 0, and group 700 counts that slot down.
                if (xna_workbuf[13] == 0)
                {
                    if (asm_act_hit_group(actnum, 1) == 1)//敵の攻撃と当たったか
                    {
                        my_damage_sub();
                    }
                }
                // A group 16 contact zeroes hp outright, so the hp test just below ends the actor
                // in the same call whatever its previous hp was.
                if (asm_act_hit_group(actnum, 16) == 1)//敵の体当たりと当たったか
                {
                    aact[actnum].hp = 0;
                }
                // hp below 1 ends the actor, which also catches hp driven below zero earlier.
                if (aact[actnum].hp < 1)
                {
                    end(actnum);

                    //消えた判定をして次へ飛ばす
                    xna_next_flag = 1;
                    return;
                }
            }
        }

        // These are scratch values whose meaning changes per handler: raw 16.16 coordinates, pixel
        // distances or packed fields.
        int wx, wy, ww, wh;

        // Group 600 covers position swapping, music control and sound effects.
        if (opno == 600)
        {
            if (opno2 == 1)
            {
                // Swaps only the x and y positions of the actors at xna_extra_actp and
                // xna_sys_act[1]; velocities and all other fields stay with each actor.
                wx = aact[xna_extra_actp].pos_x;
                wy = aact[xna_extra_actp].pos_y;
                ww = aact[xna_sys_act[1]].pos_x;
                wh = aact[xna_sys_act[1]].pos_y;
                aact[xna_extra_actp].pos_x = ww;
                aact[xna_extra_actp].pos_y = wh;
                aact[xna_sys_act[1]].pos_x = wx;
                aact[xna_sys_act[1]].pos_y = wy;
            }
            if (opno2 == 5)
            {

                // Slot 246 selects the music: 0 stops it, 1 to 12 load and play a song, and any
                // other value leaves playback alone. Only 1 to 3 set the volume (0.6 for 1, 1.0
                // for 2 and 3), so 4 to 12 keep whatever volume was last set. Songs 2 and 3 play
                // once and the rest repeat.
                if (xna_workbuf[246] == 0)
                {
                    MediaPlayer.Stop();
                }
                else if (xna_workbuf[246] == 1)
                {
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Volume = 0.6f;
                    MediaPlayer.Play(Content.Load<Song>("bgm_Aldehyde"));
                }
                else if (xna_workbuf[246] == 2)
                {
                    MediaPlayer.IsRepeating = false;
                    MediaPlayer.Volume = 1.0f;
                    MediaPlayer.Play(Content.Load<Song>("r_anime_flying"));
                }
                else if (xna_workbuf[246] == 3)
                {
                    MediaPlayer.IsRepeating = false;
                    MediaPlayer.Volume = 1.0f;
                    MediaPlayer.Play(Content.Load<Song>("mp3_end"));
                }
                else if (xna_workbuf[246] == 4)
                {
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(Content.Load<Song>("bgm_stage02"));
                }
                else if (xna_workbuf[246] == 5)
                {
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(Content.Load<Song>("bgm_stage03"));
                }
                else if (xna_workbuf[246] == 6)
                {
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(Content.Load<Song>("bgm_stage04"));
                }
                else if (xna_workbuf[246] == 7)
                {
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(Content.Load<Song>("bgm_stage05"));
                }
                else if (xna_workbuf[246] == 8)
                {
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(Content.Load<Song>("bgm_stage06"));
                }
                else if (xna_workbuf[246] == 9)
                {
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(Content.Load<Song>("bgm_stage07"));
                }
                else if (xna_workbuf[246] == 10)
                {
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(Content.Load<Song>("bgm_stage08"));
                }
                else if (xna_workbuf[246] == 11)
                {
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(Content.Load<Song>("bgm_stage09"));
                }
                else if (xna_workbuf[246] == 12)
                {
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(Content.Load<Song>("bgm_stage10"));
                }
            }
            if (opno2 == 6)
            {
                // Plays the sound number held in slot 253.
                se_play(xna_workbuf[253]);
            }
        }

        // While slot 13 is non-zero it is lowered by one per call and toumei is 127; once slot 13
        // is 0, toumei becomes 31. For example, slot 13 = 60 gives 60 calls at toumei 127. The
        // same slot gates the my_damage_sub calls elsewhere in this method.
        if (opno == 700)
        {
            if (opno2 == 1)
            {
                if (xna_workbuf[13] != 0)
                {
                    xna_workbuf[13]--;
                    aact[actnum].toumei = 127;
                }
                else
                {
                    aact[actnum].toumei = 31;
                        work = 0;
                }
            }
        }

        // Group 1000 covers work-slot setup, digit splitting and the counters kept in
        // xna_hentaiarr.
        if (opno == 1000)
        {
            if (opno2 == 1)
            {
                // opno2 1 and 2 set slot 245 to 3 and 2 respectively.
                xna_workbuf[245] = 3;
            }
            if (opno2 == 2)
            {
                xna_workbuf[245] = 2;
            }
            if (opno2 == 6)
            {
                // Splits slot 319 into a ones part (slot 333) and the rest (slot 334): 47 gives 7
                // and 4, 5 gives 5 and 0, and 123 gives 3 and 12, so slot 334 is not limited to
                // one digit. Group 2000 movement tests both slots for the value 1, so 319 = 11
                // turns both on.
                xna_workbuf[333] = xna_workbuf[319] % 10;
                if (xna_workbuf[319] > 9)
                {
                    xna_workbuf[334] = xna_workbuf[319] / 10;
                }
                else
                {
                    xna_workbuf[334] = 0;
                }

            }
            if (opno2 == 10)
            {
                // For non-negative MakeRandom results, tmp1 gets 8 to 15 and each velocity gets -8
                // to 7 pixels per update, shifted into 16.16 form.
                work = 8 + MakeRandom() % 8;
                aact[actnum].tmp1 = work;
                work = -8 + MakeRandom() % 16;
                aact[actnum].vel_x = work << 16;
                work = -8 + MakeRandom() % 16;
                aact[actnum].vel_y = work << 16;
            }
            if (opno2 == 11)
            {
                // Sets the flag only when slot 29 is 2 and this actor lies within 127 pixels, on
                // both axes, of the point in slots 23 and 24. This is a square test, not a circle.
                // Both positions are turned into pixels by removing the 4096-pixel offset and
                // shifting out the 16 fraction bits. For example, dx = 100 and dy = -130 fails
                // because 130 is not below 128.
                xna_global_flag = 0;
                if (xna_workbuf[29] == 2)
                {
                    ww = xna_workbuf[23] - 4096 * 65536;
                    wh = xna_workbuf[24] - 4096 * 65536;
                    wx = aact[actnum].pos_x - 4096 * 65536;
                    wy = aact[actnum].pos_y - 4096 * 65536;

                    ww >>= 16;
                    wh >>= 16;
                    wx >>= 16;
                    wy >>= 16;

                    wx = ww - wx;
                    wy = wh - wy;
                    if (wx < 0)
                    {
                        wx = -wx;
                    }
                    if (wy < 0)
                    {
                        wy = -wy;
                    }
                    if (wx < 128 && wy < 128)
                    {
                        xna_global_flag = 1;
                    }
                }
            }
            if (opno2 == 12)
            {
                xna_global_flag = 0;
                // hentai packs three fields: bits 0-15 index a counter in xna_hentaiarr, bits
                // 16-23 are the count needed and bits 24-31 are a multiplier. Each call adds one
                // to the counter. Once the counter reaches the needed count, score is multiplied
                // by 10, and also by the multiplier when that is non-zero, and the flag is set.
                // For example, index 42, count 5 and multiplier 3 give score x30 on the fifth
                // call. Because the test is >=, every later call on that index repeats it. hentai
                // 0 skips all of this.
                if (aact[actnum].hentai != 0)
                {
                    work = aact[actnum].hentai & 0xffff;
                    wx = (aact[actnum].hentai >> 16) & 0xff;
                    wy = (aact[actnum].hentai >> 24) & 0xff;
                    xna_hentaiarr[work] += 1;
                    if (xna_hentaiarr[work] >= wx)
                    {
                        aact[actnum].score *= 10;
                        if (wy != 0)
                        {
                            aact[actnum].score *= wy;
                        }
                        xna_global_flag = 1;
                    }
                }
            }
            if (opno2 == 13)
            {

                int i;
                // Clears all 65536 counters, so xna_hentaiarr must hold at least that many
                // entries. It also resets slots 63 and 65, the index and multiplier fields that
                // opno2 14 packs.
                for (i = 0; i < 65536; i++)
                {
                    xna_hentaiarr[i] = 0;
                }
                xna_workbuf[63] = 0;
                xna_workbuf[65] = 0;
            }
            if (opno2 == 14)	//変態指令送り
            {
                // Packs slots 63, 64 and 65 into the hentai of the actor at xna_extra_actp, in the
                // layout opno2 12 unpacks. Nothing is masked, so slots 64 and 65 must stay within
                // 0 to 255 for the fields to unpack unchanged.
                wx = xna_workbuf[63];
                wy = xna_workbuf[64];
                ww = xna_workbuf[65];
                aact[xna_extra_actp].hentai = (ww << 24) | (wy << 16) | (wx<<0);
            }
            if (opno2 == 26)	//変態指令送り
            {
                // opno2 26 packs tmp1/tmp2 and opno2 36 packs tmp3/tmp4, each with multiplier 0,
                // so opno2 12 then multiplies score by 10 only. These pair with opno2 25 and 35,
                // which save slots 63 and 64 into those tmp fields.
                wx = aact[actnum].tmp1;
                wy = aact[actnum].tmp2;
                ww = 0;
                aact[xna_extra_actp].hentai = (ww << 24) | (wy << 16) | (wx << 0);
            }
            if (opno2 == 36)	//変態指令送り
            {
                wx = aact[actnum].tmp3;
                wy = aact[actnum].tmp4;
                ww = 0;
                aact[xna_extra_actp].hentai = (ww << 24) | (wy << 16) | (wx << 0);
            }
            if (opno2 == 15)	//弾の識別用数値に加算
            {
                // Advances the index in slot 63, wrapping 65535 to 0, and zeroes the counter at
                // the new index so it starts fresh even if an earlier use left a count there.
                xna_workbuf[63]++;
                if (xna_workbuf[63] > 65535)
                {
                    xna_workbuf[63] = 0;
                }
                xna_hentaiarr[xna_workbuf[63]] = 0;
            }
            if (opno2 == 25)	//指令
            {
                aact[actnum].tmp1 = xna_workbuf[63];
                aact[actnum].tmp2 = xna_workbuf[64];
            }
            if (opno2 == 35)	//指令
            {
                aact[actnum].tmp3 = xna_workbuf[63];
                aact[actnum].tmp4 = xna_workbuf[64];
            }
            if (opno2 == 16)	//自機のダメージ計算
            {
                // wx marks a hit and wy holds the damage. The first matching group wins (4 before
                // 6). The hp of the actor at xna_extra_actp becomes the damage and is zeroed, and
                // this actor's hp is floored at 0: hp 3 hit by hp 5 ends at 0, not -2.
                wx = 0;
                wy = 0;
                if (asm_act_hit_group(actnum, 4) == 1)
                {
                    wy = aact[xna_extra_actp].hp;
                    aact[xna_extra_actp].hp = 0;
                    wx = 1;
                }
                else if (asm_act_hit_group(actnum, 6) == 1)
                {
                    wy = aact[xna_extra_actp].hp;
                    aact[xna_extra_actp].hp = 0;
                    wx = 1;
                }
                if (wx == 1)
                {
                    aact[actnum].hp -= wy;
                    if (aact[actnum].hp <= 0)
                    {
                        aact[actnum].hp = 0;
                    }
                }
            }
            if (opno2 == 20)
            {
                xna_global_flag = 0;
                // Subtracts this actor's hp from the hp of the actor at xna_extra_actp. The flag
                // is 1 when that leaves 0 or below; otherwise that actor gets pal 2, as with 10 -
                // 4 = 6.
                aact[xna_extra_actp].hp -= aact[actnum].hp;
                if (aact[xna_extra_actp].hp <= 0)
                {
                    xna_global_flag = 1;
                }
                else
                {
                    aact[xna_extra_actp].pal = 2;
                }
            }
        }

        // Group 2000 covers movement, collision, damage and sprite choice for single actors, plus
        // several work-slot counters.
        if (opno == 2000)
        {
            if (opno2 == 1)
            {
                // Sets screen_switch to 1; nothing in this method sets it back.
                screen_switch = 1;
            }
            if (opno2 == 2)
            {
                // The actor moves only while slot 333 is 1. The angle in slot 331 is copied into
                // slot 17 before sub_set_dir, and the velocity that call gives is scaled by 8 and
                // applied at once. Slot 90 becomes 1 for angles under 90 or over 270, and 0
                // otherwise.
                if (xna_workbuf[333] == 1)
                {
                    xna_workbuf[17] = xna_workbuf[331];
                    sub_set_dir(actnum);
                    aact[actnum].vel_x *= 8;
                    aact[actnum].vel_y *= 8;

                    aact[actnum].pos_x += aact[actnum].vel_x;
                    aact[actnum].pos_y += aact[actnum].vel_y;
                    if (xna_workbuf[17] < 90 || xna_workbuf[17] > 270)
                    {
                        xna_workbuf[90] = 1;

                    }
                    else
                    {
                        xna_workbuf[90] = 0;
                    }

                    // For downward or upward motion, iwa_merikomi is asked about a 28 by 22 box
                    // with direction bits 0x02 or 0x08. A non-zero result is taken as whole pixels
                    // and pushed back against the motion; for example, 3 moves the actor back by 3
                    // << 16. Horizontal motion gets no such check here.
                    if (aact[actnum].vel_y > 0)
                    {
                        work = iwa_merikomi(aact[actnum].pos_x, aact[actnum].pos_y, 28, 22 ,0x02);

                        if (work != 0)
                        {
                            aact[actnum].pos_y -= (work << 16);
                        }
                    }
                    else if (aact[actnum].vel_y < 0)
                    {
                        work = iwa_merikomi(aact[actnum].pos_x, aact[actnum].pos_y, 28, 22, 0x08);

                        if (work != 0)
                        {
                            aact[actnum].pos_y += (work << 16);
                        }
                    }
                }

                // Clamps the position, moved or not, to 16 pixels inside the 1280 by 720 area: 16
                // to 1264 on x and 16 to 704 on y.
                if (aact[actnum].pos_x > (1280 - 16) * 65536 + 4096 * 65536)
                {
                    aact[actnum].pos_x = (1280 - 16) * 65536 + 4096 * 65536;
                }
                else if (aact[actnum].pos_x < 16 * 65536 + 4096 * 65536)
                {
                    aact[actnum].pos_x = 16 * 65536 + 4096 * 65536;
                }
                if (aact[actnum].pos_y > (720 - 16) * 65536 + 4096 * 65536)
                {
                    aact[actnum].pos_y = (720 - 16) * 65536 + 4096 * 65536;
                }
                else if (aact[actnum].pos_y < 16 * 65536 + 4096 * 65536)
                {
                    aact[actnum].pos_y = 16 * 65536 + 4096 * 65536;
                }


            }
            if (opno2 == 3)
            {
                // tmp1 is a state: 0 moves down 4 pixels per call, 4 moves left 4 pixels and 6
                // moves right 4 pixels. Each state ends when iwa_merikomi reports overlap for its
                // direction bits; the actor is then pushed back out and the flag is set. Reaching
                // the bottom picks state 4 if vel_x is negative and 6 otherwise, and hitting a
                // side returns to state 0. vel_x only picks the side; the step size is fixed.
                xna_global_flag = 0;
                if (aact[actnum].tmp1 == 0)
                {
                    aact[actnum].pos_y += 4 * 65536;
                    work = iwa_merikomi(aact[actnum].pos_x, aact[actnum].pos_y, aact[actnum].hit_x, aact[actnum].hit_y, 0x02);
                    if (work != 0)
                    {
                        aact[actnum].pos_y -= (work << 16);
                        if (aact[actnum].vel_x < 0)
                        {
                            aact[actnum].tmp1 = 4;
                        }
                        else
                        {
                            aact[actnum].tmp1 = 6;
                        }
                        xna_global_flag = 1;

                    }

                }
                else if (aact[actnum].tmp1 == 4)
                {
                    aact[actnum].pos_x -= 4 * 65536;
                    work = iwa_merikomi(aact[actnum].pos_x, aact[actnum].pos_y, aact[actnum].hit_x, aact[actnum].hit_y, 0x04);
                    if (work != 0)
                    {
                        aact[actnum].pos_x += (work << 16);
                        aact[actnum].tmp1 = 0;

                        xna_global_flag = 1;
                    }

                }
                else if (aact[actnum].tmp1 == 6)
                {
                    aact[actnum].pos_x += 4 * 65536;
                    work = iwa_merikomi(aact[actnum].pos_x, aact[actnum].pos_y, aact[actnum].hit_x, aact[actnum].hit_y, 0x06);
                    if (work != 0)
                    {
                        aact[actnum].pos_x -= (work << 16);
                        aact[actnum].tmp1 = 0;
                        xna_global_flag = 1;

                    }

                }

            }
            if (opno2 == 4)
            {
                // A group 16 contact plays sound 24 and zeroes hp. The flag reports hp at 0 or
                // below whether or not a contact happened this call.
                xna_global_flag = 0;
                if (asm_act_hit_group(actnum, 16) == 1)
                {
                    se_play(24);
                    aact[actnum].hp = 0;
                }
                if (aact[actnum].hp <= 0)
                {
                    xna_global_flag = 1;
                }
            }
            if (opno2 == 5)
            {
                // Converts velocity to a whole-degree angle. Atan2 gives -180 to 180, which is
                // truncated toward zero and shifted into 0 to 359. For example, vel (-1, 0) gives
                // 180, and vel (1, -1) gives -45 and then 315.
                double rad = Math.Atan2(aact[actnum].vel_y, aact[actnum].vel_x);
                work = (int)(rad * 180.0 / Math.PI);
                if (work > 359)
                {
                    work -= 360;
                }
                if (work < 0)
                {
                    work += 360;
                }

                // The bands map to four sprite pairs: 0-74 and 285-359 use 406/407, 75-104 use
                // 402/403, 105-254 use 404/405, and 255-284 use 408/409. spr2 and spr3 hold the
                // pair, and tmp4 picks which one is shown now (0 picks the first).
                if (work < 15)
                {
                    aact[actnum].spr2 = 406;
                    aact[actnum].spr3 = 407;

                    if (aact[actnum].tmp4 == 0)
                    {
                        aact[actnum].sprite = 406;
                    }
                    else
                    {
                        aact[actnum].sprite = 407;
                    }

                }
                else if (work < 75)
                {
                    aact[actnum].spr2 = 406;
                    aact[actnum].spr3 = 407;
                    if (aact[actnum].tmp4 == 0)
                    {
                        aact[actnum].sprite = 406;
                    }
                    else
                    {
                        aact[actnum].sprite = 407;
                    }

                }
                else if (work < 105)
                {
                    aact[actnum].spr2 = 402;
                    aact[actnum].spr3 = 403;
                    if (aact[actnum].tmp4 == 0)
                    {
                        aact[actnum].sprite = 402;
                    }
                    else
                    {
                        aact[actnum].sprite = 403;
                    }

                }
                else if (work < 165)
                {
                    aact[actnum].spr2 = 404;
                    aact[actnum].spr3 = 405;
                    if (aact[actnum].tmp4 == 0)
                    {
                        aact[actnum].sprite = 404;
                    }
                    else
                    {
                        aact[actnum].sprite = 405;
                    }

                }
                else if (work < 195)
                {
                    aact[actnum].spr2 = 404;
                    aact[actnum].spr3 = 405;
                    if (aact[actnum].tmp4 == 0)
                    {
                        aact[actnum].sprite = 404;
                    }
                    else
                    {
                        aact[actnum].sprite = 405;
                    }

                }
                else if (work < 255)
                {
                    aact[actnum].spr2 = 404;
                    aact[actnum].spr3 = 405;
                    if (aact[actnum].tmp4 == 0)
                    {
                        aact[actnum].sprite = 404;
                    }
                    else
                    {
                        aact[actnum].sprite = 405;
                    }

                }
                else if (work < 285)
                {
                    aact[actnum].spr2 = 408;
                    aact[actnum].spr3 = 409;
                    if (aact[actnum].tmp4 == 0)
                    {
                        aact[actnum].sprite = 408;
                    }
                    else
                    {
                        aact[actnum].sprite = 409;
                    }

                }
                else if (work < 345)
                {
                    aact[actnum].spr2 = 406;
                    aact[actnum].spr3 = 407;
                    if (aact[actnum].tmp4 == 0)
                    {
                        aact[actnum].sprite = 406;
                    }
                    else
                    {
                        aact[actnum].sprite = 407;
                    }

                }
                else
                {
                    aact[actnum].spr2 = 406;
                    aact[actnum].spr3 = 407;
                    if (aact[actnum].tmp4 == 0)
                    {
                        aact[actnum].sprite = 406;
                    }
                    else
                    {
                        aact[actnum].sprite = 407;
                    }

                }
            }
            if (opno2 == 6)
            {
                // wh keeps the starting hp so a change can be detected after the hit tests. The
                // tests form one else-if chain, so at most one kind of contact is handled per
                // call.
                xna_global_flag = 0;
                wh = aact[actnum].hp;
                if (asm_act_hit_group(actnum, 13) == 1)//自機の攻撃と当たったか
                {
                    work = aact[xna_extra_actp].hp;
                    aact[xna_extra_actp].hp = 0;
                    aact[actnum].hp -= work;
                }
                else if (asm_act_hit_group(actnum, 6) == 1)//自機は当たったか
                {
                    // A group 6 contact deals damage only when slot 354 is 0 and this actor's
                    // color is non-zero and differs from the other actor's. It then takes the
                    // other's whole hp and zeroes it. A group 6 contact that fails these tests
                    // still ends the chain, so the group 1 check below is skipped that call.
                    if(xna_workbuf[354]==0&&aact[xna_extra_actp].color!=aact[actnum].color&&aact[actnum].color!=0){
                    aact[actnum].hp -= aact[xna_extra_actp].hp;
                    aact[xna_extra_actp].hp = 0;
                    se_play(19);
                    }
                    
                }
                else if (xna_workbuf[13] == 0&&xna_workbuf[354]==0)
                {
                    if (asm_act_hit_group(actnum, 1) == 1)//敵の攻撃と当たったか
                    {
                        my_damage_sub();
                    }
                }

                if (aact[actnum].hp <= 0)
                {
                    aact[actnum].hp = 0;
                    xna_global_flag = 1;
                }
                else if (wh != aact[actnum].hp)
                {
                    aact[actnum].pal = 2;
                    se_play(38);
                    // On a hit that does not kill, the score gain is score / 50 with a floor of
                    // 10: score 2000 gives 40, and score 300 gives 6, which is raised to 10.
                    wx = aact[actnum].score / 50;
                    if (wx < 10)
                    {
                        wx = 10;
                    }
                    add_score(wx);
                }
            }

            if (opno2 == 18)
            {
                xna_global_flag = 0;
                if (asm_act_hit_group(actnum, 13) == 1)//ビームと当たったか
                {
                    // A group 13 hitter with sprite 271 gives up its hp as damage. Any other group
                    // 13 hitter is not absorbed; it gets color 1 and double hp instead, and this
                    // actor is unhurt.
                    if (aact[xna_extra_actp].sprite == 271)//管理用
                    {
                        work = aact[xna_extra_actp].hp;
                        aact[xna_extra_actp].hp = 0;
                        aact[actnum].hp -= work;
                    }
                    else
                    {
                        aact[xna_extra_actp].color = 1;
                        aact[xna_extra_actp].hp *= 2;
                        se_play(11);
                    }

                }
                else if (asm_act_hit_group(actnum, 7) == 1)//自機弾と当たったか
                {
                    // A group 7 contact costs exactly 1 hp, whatever the hitter's hp.
                    aact[actnum].hp -= 1;
                }
                else if (xna_workbuf[13] == 0)
                {
                    if (asm_act_hit_group(actnum, 1) == 1)//敵の攻撃と当たったか
                    {
                        my_damage_sub();
                    }
                }

                if (aact[actnum].hp <= 0)
                {
                    aact[actnum].hp = 0;
                    xna_global_flag = 1;
                }
            }

            if (opno2 == 25)
            {
                xna_global_flag = 0;
                int oldhp=aact[actnum].hp;
                if (asm_act_hit_group(actnum, 13) == 1)//ビームと当たったか
                {
                    // Damage from a group 13 contact is capped at 4 per call, while the hitter
                    // still loses all its hp: a hitter with hp 10 costs this actor 4.
                    work = aact[xna_extra_actp].hp;
                    aact[xna_extra_actp].hp = 0;
					if(work>4){
						work = 4;
					}
                    aact[actnum].hp -= work;
                }
				else if (asm_act_hit_group(actnum, 7) == 1)//自機弾と当たったか
				{
					aact[actnum].hp -= 1;
				}

                if (aact[actnum].hp <= 0)
                {
                    aact[actnum].hp = 0;
                    xna_global_flag = 1;
                }
				else if(oldhp!=aact[actnum].hp){
                    aact[actnum].pal = 2;
                    se_play(11);
                    
                    wx = aact[actnum].score / 50;
                    if (wx < 10)
                    {
                        wx = 10;
                    }
                    add_score(wx);
                }
            }

            if (opno2 == 7)
            {
                // Moves the pending amount in slot 11 into slot 10 and empties slot 11.
                xna_workbuf[10] += xna_workbuf[11];
                xna_workbuf[11] = 0;

                // Slot 297 rises by 6 per call, or 12 when slot 304 is non-zero, and stops at 400:
                // 396 + 6 = 402 is clamped to 400.
                if (xna_workbuf[297] < 40 * 10)
                {
                    xna_workbuf[297] += 6;
                    if (xna_workbuf[304] != 0)
                    {
                        xna_workbuf[297] += 6;
                    }
                    if (xna_workbuf[297] > 40 * 10)
                    {
                        xna_workbuf[297] = 40 * 10;
                    }
                }
                // Slot 272 counts down on every second call, using slot 273 as a 0/1 toggle, but
                // on every call when slot 49 is 7. When it hits 0 with slot 49 positive,
                // power_downdown runs, and if slot 49 is still non-zero the count restarts at
                // 1280, which lasts 2560 calls at the every-second-call rate.
                if (xna_workbuf[272] > 0)
                {
                    xna_workbuf[273]++;
                    xna_workbuf[273] &= 1;
                    if (xna_workbuf[49] == 7)
                    {
                        xna_workbuf[273] = 0;
                    }
                    if (xna_workbuf[273] == 0)
                    {
                        xna_workbuf[272]--;
                        if (xna_workbuf[272] <= 0)
                        {
                            xna_workbuf[272] = 0;
                            if (xna_workbuf[49] > 0)
                            {
                                power_downdown();
                                if (xna_workbuf[49] != 0)
                                {
                                    xna_workbuf[272] = 20 * 64;
                                }
                            }
                        }
                    }
                }
            }
          
            if (opno2 == 8)
            {
                // tmp1 steps by 2 and picks the sprite from bg_sprite_arr while it is under 10.
                // Starting from tmp1 0, that reads entries 2, 4, 6 and 8, after which the sprite
                // stays at entry 8.
                aact[actnum].tmp1 += 2;
                if (aact[actnum].tmp1 < 10)
                {
                    aact[actnum].sprite = bg_sprite_arr[aact[actnum].tmp1];
                }
            }
            if (opno2 == 11)
            {
                xna_global_flag = 0;
                // A non-zero result from get_enemychipdata for slots 284 and 283 is stored in slot
                // 286 and sets the flag. Slot 298 then gets x = slot 284 times 64 plus 32 pixels,
                // in position form; for example, 3 gives 224 pixels.
                work = get_enemychipdata(xna_workbuf[284], xna_workbuf[283]);
                if (work != 0)
                {
                    xna_workbuf[286] = work;
                    xna_global_flag = 1;
                    xna_workbuf[298] = ((xna_workbuf[284] * 64 + 32) << 16) + 4096 * 65536;
                }
            }
            if (opno2 == 12)
            {
                // Lowers one of eight work slots, picked by sts, never below 0. sts 1 uses slot
                // 31, sts 2 to 7 use slots 290 to 295, and any other sts, including 0, uses slot
                // 296.
                if (aact[actnum].sts == 1)
                {
                    xna_workbuf[31]--;
                    if (xna_workbuf[31] < 0)
                    {
                        xna_workbuf[31] = 0;
                    }
                }
                else if (aact[actnum].sts == 2)
                {
                    xna_workbuf[290]--;
                    if (xna_workbuf[290] < 0)
                    {
                        xna_workbuf[290] = 0;
                    }
                }
                else if (aact[actnum].sts == 3)
                {
                    xna_workbuf[291]--;
                    if (xna_workbuf[291] < 0)
                    {
                        xna_workbuf[291] = 0;
                    }
                }
                else if (aact[actnum].sts == 4)
                {
                    xna_workbuf[292]--;
                    if (xna_workbuf[292] < 0)
                    {
                        xna_workbuf[292] = 0;
                    }
                }
                else if (aact[actnum].sts == 5)
                {
                    xna_workbuf[293]--;
                    if (xna_workbuf[293] < 0)
                    {
                        xna_workbuf[293] = 0;
                    }
                }
                else if (aact[actnum].sts == 6)
                {
                    xna_workbuf[294]--;
                    if (xna_workbuf[294] < 0)
                    {
                        xna_workbuf[294] = 0;
                    }
                }
                else if (aact[actnum].sts == 7)
                {
                    xna_workbuf[295]--;
                    if (xna_workbuf[295] < 0)
                    {
                        xna_workbuf[295] = 0;
                    }
                }
                else
                {
                    xna_workbuf[296]--;
                    if (xna_workbuf[296] < 0)
                    {
                        xna_workbuf[296] = 0;
                    }
                }
            }
            if (opno2 == 13)
            {
                // Plays sound 26 on contact with group 6, tested at this actor's position and hit
                // box. Actors with hit_x 0 skip the test.
                if (aact[actnum].hit_x != 0)
                {
                    if (asm_xy_hit_group(aact[actnum].pos_x, aact[actnum].pos_y, aact[actnum].hit_x, aact[actnum].hit_y, 6) == 1)
                    {
                        se_play(26);
                    }
                }
            }
            if (opno2 == 14)
            {
                // On a group 15 contact, or failing that a group 16 contact, the other actor loses
                // this actor's hp; this actor's own hp is unchanged.
                if (asm_act_hit_group(actnum, 15) == 1)
                {
                    aact[xna_extra_actp].hp -= aact[actnum].hp;
                }
                else if (asm_act_hit_group(actnum, 16) == 1)
                {
                    aact[xna_extra_actp].hp -= aact[actnum].hp;
                }
            }
            if (opno2 == 15)
            {
                xna_global_flag = 0;
                // Sets the flag when act_hit_en_group reports a group 4 hit at the point in slots
                // 23 and 24, called with the argument 100.
                if (act_hit_en_group(xna_workbuf[23], xna_workbuf[24], 100, 4) == 1)
                {
                    xna_global_flag = 1;
                }
            }
            if (opno2 == 27)
            {
                xna_global_flag = 0;
                // Takes the flag from huujicheck, which compares this actor's position with slots
                // 23 and 24 and gets hit_x as its last argument.
                if (huujicheck(aact[actnum].pos_x, aact[actnum].pos_y, xna_workbuf[23], xna_workbuf[24], aact[actnum].hit_x) == 1)
                {
                    xna_global_flag = 1;
                }
            }
            if (opno2 == 28)
            {
                // tmp1 cycles 0, 2, 4, 5, 6, 7 and back to 0. Any other value, such as 1 or 3, is
                // left as it is.
                if (aact[actnum].tmp1 == 0)
                {
                    aact[actnum].tmp1 = 2;
                }
                else if (aact[actnum].tmp1 == 2)
                {
                    aact[actnum].tmp1 = 4;
                }
                else if (aact[actnum].tmp1 == 4)
                {
                    aact[actnum].tmp1 = 5;
                }
                else if (aact[actnum].tmp1 == 5)
                {
                    aact[actnum].tmp1 = 6;
                }
                else if (aact[actnum].tmp1 == 6)
                {
                    aact[actnum].tmp1 = 7;
                }
                else if (aact[actnum].tmp1 == 7)
                {
                    aact[actnum].tmp1 = 0;
                }
            }
            if (opno2 == 29)
            {
                // Moves by velocity and sets the flag once the actor is more than 32 pixels
                // outside the 1280 by 720 area. Unlike the group 300 check, it does not end the
                // actor.
                xna_global_flag = 0;
                aact[actnum].pos_x += aact[actnum].vel_x;
                aact[actnum].pos_y += aact[actnum].vel_y;
                if (aact[actnum].pos_x < (0 - 32) * 65536 + 4096 * 65536)
                {
                    xna_global_flag = 1;
                }
                if (aact[actnum].pos_x > (1280 + 32) * 65536 + 4096 * 65536)
                {
                    xna_global_flag = 1;
                }
                if (aact[actnum].pos_y < (0 - 32) * 65536 + 4096 * 65536)
                {
                    xna_global_flag = 1;
                }
                if (aact[actnum].pos_y > (720 + 32) * 65536 + 4096 * 65536)
                {
                    xna_global_flag = 1;
                }
            }
            if (opno2 == 30)
            {
                // opno2 30 and 31 give the actor the same fixed pos_z 450, sprite 107, hp 1 and a
                // 12 by 12 hit box. opno2 30 then copies tmp2 into slot 17, the slot that opno2 2,
                // 39 and 40 fill with an angle before sub_set_dir.
                aact[actnum].pos_z = 250 +200;
                aact[actnum].sprite = 107;
                aact[actnum].put_flag = 2;
                aact[actnum].hp = 1;
                aact[actnum].hit_x = 12;
                aact[actnum].hit_y = 12;
                xna_workbuf[17] = aact[actnum].tmp2;
            }
            if (opno2 == 31)
            {
                aact[actnum].pos_z = 250 + 200;
                aact[actnum].put_flag = 2;
                aact[actnum].sprite = 107;
                aact[actnum].hp = 1;
                aact[actnum].hit_x = 12;
                aact[actnum].hit_y = 12;
                // Points xna_extra_actp at xna_sys_act[1] before sub_target_lock, then adds tmp3
                // to slot 17 and wraps the result into 0 to 359: 350 + 30 = 380 becomes 20, and
                // -20 becomes 340. xna_extra_actp keeps this value after the call.
                xna_extra_actp = xna_sys_act[1];
                sub_target_lock(actnum);
                xna_workbuf[17] += aact[actnum].tmp3;
                while (xna_workbuf[17] < 0)
                {
                    xna_workbuf[17] += 360;
                }
                while (xna_workbuf[17] > 359)
                {
                    xna_workbuf[17] -= 360;
                }
            }
            if (opno2 == 32)
            {
                // Builds the velocity with sub_set_dir and scales it by tmp1, so tmp1 acts as a
                // speed factor; kaiten is reset to 0.
                sub_set_dir(actnum);
                aact[actnum].vel_x *= aact[actnum].tmp1;
                aact[actnum].vel_y *= aact[actnum].tmp1;
                aact[actnum].kaiten = 0;
            }
            if (opno2 == 33)
            {
                // Slot 329 runs 0 to 63 and wraps. Its first half shows one frame and its second
                // half another, with each pair chosen by slot 90 (114/115 for 1, 116/117
                // otherwise), so the frames swap every 32 calls.
                xna_workbuf[329]++;
                xna_workbuf[329] &= 63;
                if (xna_workbuf[329] < 32)
                {
                    if (xna_workbuf[90] == 1)
                    {
                        aact[actnum].sprite = 114;
                    }
                    else
                    {
                        aact[actnum].sprite = 116;
                    }
                }
                else
                {
                    if (xna_workbuf[90] == 1)
                    {
                        aact[actnum].sprite = 115;
                    }
                    else
                    {
                        aact[actnum].sprite = 117;

                    }

                }
            }
            if (opno2 == 34)
            {
                // Uses the same facing rule as opno2 2, taken from the angle in slot 332.
                if (xna_workbuf[332] < 90 || xna_workbuf[332] > 270)
                {
                    xna_workbuf[90] = 1;
                }
                else
                {
                    xna_workbuf[90] = 0;
                }
            }
            if (opno2 == 35)
            {
                // Places the actor at the pixel coordinates in slots 344 and 345, converted into
                // position form, and takes put_flag from slot 346.
                aact[actnum].put_flag = xna_workbuf[346];
                aact[actnum].pos_x = (xna_workbuf[344] << 16) + 4096 * 65536;
                aact[actnum].pos_y = (xna_workbuf[345] << 16) + 4096 * 65536;

            }
            if (opno2 == 36)
            {
                // Maps the ratio slot 347 / slot 349 onto y from -360 to 360 pixels; for example,
                // 1/4 gives 180 - 360 = -180. opno2 37 does the same with slots 348 and 350.
                float per = (float)xna_workbuf[347] / xna_workbuf[349];
                work=(int)(per * 720f);
                aact[actnum].pos_y = ((-360 + work) << 16) + 4096 * 65536;
            }
            if (opno2 == 37)
            {
                float per = (float)xna_workbuf[348] / xna_workbuf[350];
                work = (int) (per * 720f);
                aact[actnum].pos_y = ((-360 + work) << 16) + 4096 * 65536;
            }
            if (opno2 == 38)
            {
                // Maps slot 351 / slot 352 onto x from -640 to 640 pixels. When the two are equal,
                // tmp1 steps through 0 to 6 and the sprite cycles 167 to 173; otherwise tmp1
                // resets and the sprite is 138.
                float per = (float)xna_workbuf[351] / xna_workbuf[352];
                work = (int) (per * 1280f);
                aact[actnum].pos_x = ((-640 + work) << 16) + 4096 * 65536;
                if (xna_workbuf[351] == xna_workbuf[352])
                {
                    aact[actnum].tmp1++;
                    if (aact[actnum].tmp1 == 7)
                    {
                        aact[actnum].tmp1 = 0;
                    }
                    aact[actnum].sprite = 167 + aact[actnum].tmp1;
                }
                else
                {
                    aact[actnum].tmp1 = 0;
                    aact[actnum].sprite = 138 + aact[actnum].tmp1;
                }

            }
            if (opno2 == 39)
            {
                // opno2 39 and 40 move like opno2 2 at 12 times the sub_set_dir speed. 39 is gated
                // by slot 334 with the angle in slot 332, and 40 by slot 333 with the angle in
                // slot 331. Neither sets slot 90, pushes out of collisions or clamps the position.
                if (xna_workbuf[334] == 1)
                {
                    xna_workbuf[17] = xna_workbuf[332];
                    sub_set_dir(actnum);
                    aact[actnum].vel_x *= 12;
                    aact[actnum].vel_y *= 12;
                    aact[actnum].pos_x += aact[actnum].vel_x;
                    aact[actnum].pos_y += aact[actnum].vel_y;

                }
            }
            if (opno2 == 40)
            {
                if (xna_workbuf[333] == 1)
                {
                    xna_workbuf[17] = xna_workbuf[331];
                    sub_set_dir(actnum);
                    aact[actnum].vel_x *= 12;
                    aact[actnum].vel_y *= 12;
                    aact[actnum].pos_x += aact[actnum].vel_x;
                    aact[actnum].pos_y += aact[actnum].vel_y;
                }
            }
            if (opno2 == 41)
            {
                // boss_act_num goes round 1 to 65535 and skips 0, so the color it gives is never
                // 0: 65535 wraps to 0 and is bumped to 1. This matters because opno2 6 ignores
                // group 6 contacts on color 0 actors.
                boss_act_num++;
                boss_act_num &= 65535;
                if (boss_act_num == 0)
                {
                    boss_act_num++;
                }
                aact[actnum].color = boss_act_num;
            }
            if (opno2 == 42)	//移動
            {
                aact[actnum].pos_x += aact[actnum].vel_x;
                aact[actnum].pos_y += aact[actnum].vel_y;
            }
            if (opno2 == 43)
            {
                // A velocity component is reversed only while it points toward a near edge, so an
                // actor that has already turned is not flipped back on the next call. Both axes
                // use hit_x as the margin: x bounces at hit_x and 1280 - hit_x, and y at hit_x and
                // 720 - hit_x pixels.
                if (aact[actnum].vel_x < 0)
                {
                    if (aact[actnum].pos_x <= (aact[actnum].hit_x << 16) + 4096 * 65536)
                    {
                        aact[actnum].vel_x = -aact[actnum].vel_x;
                    }
                }
                else if (aact[actnum].vel_x > 0)
                {
                    if (aact[actnum].pos_x >= ((640 * 2 - aact[actnum].hit_x) << 16) + 4096 * 65536)
                    {
                        aact[actnum].vel_x = -aact[actnum].vel_x;
                    }
                }
                if (aact[actnum].vel_y < 0)
                {
                    if (aact[actnum].pos_y <= (aact[actnum].hit_x << 16) + 4096 * 65536)
                    {
                        aact[actnum].vel_y = -aact[actnum].vel_y;
                    }
                }
                else if (aact[actnum].vel_y > 0)
                {
                    if (aact[actnum].pos_y >= ((720 - aact[actnum].hit_x) << 16) + 4096 * 65536)
                    {
                        aact[actnum].vel_y = -aact[actnum].vel_y;
                    }
                }
                // On a group 4 contact, the axis with the larger distance between the two
                // positions is reversed, and both are reversed when the distances are equal: dx 10
                // and dy 3 flips vel_x only.
                if (asm_act_hit_group(actnum, 4) == 1)
                {
                    wx = aact[actnum].pos_x - aact[xna_extra_actp].pos_x;
                    wy = aact[actnum].pos_y - aact[xna_extra_actp].pos_y;
                    if (wx < 0)
                    {
                        wx = -wx;
                    }
                    if (wy < 0)
                    {
                        wy = -wy;
                    }
                    if (wy < wx)
                    {
                        aact[actnum].vel_x = -aact[actnum].vel_x;
                    }
                    else if (wy > wx)
                    {
                        aact[actnum].vel_y = -aact[actnum].vel_y;
                    }
                    else
                    {
                        aact[actnum].vel_x = -aact[actnum].vel_x;
                        aact[actnum].vel_y = -aact[actnum].vel_y;
                    }
                }


            }

            if (opno2 == 48)
            {
                // A horizontal-only form of the bounce in opno2 43, without the contact test.
                if (aact[actnum].vel_x < 0)
                {
                    if (aact[actnum].pos_x <= (aact[actnum].hit_x << 16) + 4096 * 65536)
                    {
                        aact[actnum].vel_x = -aact[actnum].vel_x;
                    }
                }
                else if (aact[actnum].vel_x > 0)
                {
                    if (aact[actnum].pos_x >= (((640 * 2) - aact[actnum].hit_x) << 16) + 4096 * 65536)
                    {
                        aact[actnum].vel_x = -aact[actnum].vel_x;
                    }
                }



            }
            if (opno2 == 44)
            {
                // Pushes the actor back inside the area by its half-size: with hit_x 16, an x at
                // or past 1264 pixels is set to 1264. When hit_y is 999, the vertical test uses
                // hit_x instead of hit_y.
                work = aact[actnum].hit_x << 16;
                wy = aact[actnum].hit_y << 16;
                if (aact[actnum].pos_x + work >= 1280 * 65536 + 4096 * 65536)
                {
                    aact[actnum].pos_x = ((640 * 2 - aact[actnum].hit_x) << 16) + 4096 * 65536;
                }
                else if (aact[actnum].pos_x - work <= 4096 * 65536)
                {
                    aact[actnum].pos_x = (aact[actnum].hit_x << 16) + 4096 * 65536;
                }

                if (aact[actnum].hit_y == 999)
                {
                    if (aact[actnum].pos_y + work >= 720 * 65536 + 4096 * 65536)
                    {
                        aact[actnum].pos_y = ((720 - aact[actnum].hit_x) << 16) + 4096 * 65536;
                    }
                    else if (aact[actnum].pos_y - work <= 4096 * 65536)
                    {
                        aact[actnum].pos_y = (aact[actnum].hit_x << 16) + 4096 * 65536;
                    }
                }
                else
                {
                    if (aact[actnum].pos_y + wy >= 720 * 65536 + 4096 * 65536)
                    {
                        aact[actnum].pos_y = ((720 - aact[actnum].hit_y) << 16) + 4096 * 65536;
                    }
                    else if (aact[actnum].pos_y - wy <= 4096 * 65536)
                    {
                        aact[actnum].pos_y = (aact[actnum].hit_y << 16) + 4096 * 65536;
                    }
                }
            }
            if (opno2 == 45)	//体力を増やす
            {
                // Slot 369 counts down to 0 whether or not the rest runs. esper_power_add gets
                // slot 364 only while slots 354 and 356 are both 0, and the flag then reports
                // whether slot 351 equals slot 352.
                if (xna_workbuf[369] > 0)
                {
                    xna_workbuf[369]--;
                }
                xna_global_flag = 0;
                if (xna_workbuf[354] == 0 && xna_workbuf[356] == 0)
                {
                    esper_power_add(xna_workbuf[364]);
                    if (xna_workbuf[351] == xna_workbuf[352])
                    {
                        xna_global_flag = 1;
                    }
                }
            }
            if (opno2 == 46)	//風鬼一族の情報記録
            {
                // Stores this actor's x and its y minus 50 pixels, both in position form, into
                // slots 358/359 for opno2 46 or slots 360/361 for opno2 47.
                xna_workbuf[358] = aact[actnum].pos_x;
                xna_workbuf[359] = aact[actnum].pos_y - (50 << 16);
            }
            if (opno2 == 47)	//凮鬼一族の情報記録
            {
                xna_workbuf[360] = aact[actnum].pos_x;
                xna_workbuf[361] = aact[actnum].pos_y - (50 << 16);
            }

            if (opno2 == 49)
            {
                // Gives a direction code only on the frame slot 333 changes to 1, because slot 367
                // holds the value from the last call. Angles 46-134 give 2, 315 and over or under 46
                // give 6, 226-314 give 8, and all others give 4.
                xna_workbuf[366] = 0;
                if (xna_workbuf[367] == 0 && xna_workbuf[333] == 1)
                {
                    if (xna_workbuf[331] > 45 && xna_workbuf[331] < 135)
                    {
                        xna_workbuf[366] = 2;
                    }
                    else if (xna_workbuf[331] > 314 || xna_workbuf[331] < 46)
                    {
                        xna_workbuf[366] = 6;
                    }
                    else if (xna_workbuf[331] > 225 && xna_workbuf[331] < 315)
                    {
                        xna_workbuf[366] = 8;
                    }
                    else
                    {
                        xna_workbuf[366] = 4;
                    }
                }
                xna_workbuf[367] = xna_workbuf[333];
            }
            if (opno2 == 50)
            {
                // Wraps tmp2 of the actor at xna_extra_actp into 0 to 359 by whole turns: 725
                // becomes 5 and -90 becomes 270.
                while (aact[xna_extra_actp].tmp2 > 359)
                {
                    aact[xna_extra_actp].tmp2 -= 360;
                }
                while (aact[xna_extra_actp].tmp2 < 0)
                {
                    aact[xna_extra_actp].tmp2 += 360;
                }
            }
            if (opno2 == 51)
            {
                // vel_y becomes -10 to 9 pixels per update for non-negative MakeRandom results.
                aact[actnum].vel_y = (-10 + MakeRandom() % 20)<<16;
            }
            if (opno2 == 52)
            {
                // Slot 69 mirrors Guide.IsTrialMode: 1 in trial mode, 0 otherwise.
                if (Guide.IsTrialMode == true)
                {
                    xna_workbuf[69] = 1;
                }
                else
                {
                    xna_workbuf[69] = 0;
                }
            
            }

            if (opno2 == 23)
            {
                // Shifts all three sprite numbers by 20 per color; for example, color 2 adds 40.
                aact[actnum].sprite += 20 * aact[actnum].color;
                aact[actnum].spr2 += 20 * aact[actnum].color;
                aact[actnum].spr3 += 20 * aact[actnum].color;
            }

            if (opno2 == 17)
            {
                // Color 100 sets the flag and leaves slot 299 alone. Colors 0 to 6 set slot 299 to
                // 410 + 20 × color, so 3 gives 470. Any other color changes nothing, and the flag
                // stays cleared.
                xna_global_flag = 0;
                if (aact[actnum].color == 100)
                {
                    xna_global_flag = 1;
                }
                else
				    if (aact[actnum].color == 0)
                {
				    xna_workbuf[299] = 410;
                }
                else if (aact[actnum].color == 1)
                {
                    xna_workbuf[299] = 430;
                }
                else if (aact[actnum].color == 2)
                {
                    xna_workbuf[299] = 450;
                }
                else if (aact[actnum].color == 3)
                {
                    xna_workbuf[299] = 470;
                }
                else if (aact[actnum].color == 4)
                {
                    xna_workbuf[299] = 490;
                }
                else if (aact[actnum].color == 5)
                {
                    xna_workbuf[299] = 510;
                }
                else if (aact[actnum].color == 6)
                {
                    xna_workbuf[299] = 530;
                }

            }


            if (opno2 == 19)
            {
                // Places the actor at xna_extra_actp within -8 to 7 pixels of this one on each
                // axis and gives it a random velocity in the same range.
                aact[xna_extra_actp].pos_x = aact[actnum].pos_x + ((-8 + MakeRandom() % 16) << 16);
                aact[xna_extra_actp].pos_y = aact[actnum].pos_y + ((-8 + MakeRandom() % 16) << 16);
                aact[xna_extra_actp].vel_x = (-8 + MakeRandom() % 16) << 16;
                aact[xna_extra_actp].vel_y = (-8 + MakeRandom() % 16) << 16;
            }

            if (opno2 == 20)
            {
                // Puts the other actor 128 pixels left to 127 pixels right of this one and 0 to 7
                // pixels greater in y, and stores 424 pixels, in position form, in its tmp2.
                aact[xna_extra_actp].pos_x = aact[actnum].pos_x + ((-128 + MakeRandom() % 256) << 16);
                aact[xna_extra_actp].pos_y = aact[actnum].pos_y + ((MakeRandom() % 8) << 16);
                aact[xna_extra_actp].tmp2 = (424 << 16) + 4096 * 65536;
            }
            if (opno2 == 21)
            {
                xna_global_flag = 0;
                // Picks a horizontal run: right at 20 pixels per update when left of the x in slot
                // 23, otherwise left at 8, each with its matching sprite pair. hp gains color / 2,
                // which is integer division, so color 3 adds 1. The sprite pair then moves by 20
                // per color.
                aact[actnum].vel_y = 0;
                if (aact[actnum].pos_x < xna_workbuf[23])
                {
                    aact[actnum].vel_x = 20 * 65536;
                    aact[actnum].spr2 = 406;
                    aact[actnum].spr3 = 407;
                }
                else
                {
                    aact[actnum].vel_x = -8 * 65536;
                    aact[actnum].spr2 = 404;
                    aact[actnum].spr3 = 405;
                }
                aact[actnum].hp += (aact[actnum].color / 2);
                aact[actnum].spr2 += (20 * aact[actnum].color);
                aact[actnum].spr3 += (20 * aact[actnum].color);
            }
            if (opno2 == 22)
            {
                // Half the time tmp1 becomes 0 and the velocity is left as it was. Otherwise tmp1
                // is 3, vel_x is -10 to 9 and vel_y is -8 to -11 pixels. Either way the sprite is
                // 411 shifted by 20 per color.
                if (MakeRandom() % 100 < 50)
                {
                    aact[actnum].tmp1 = 0;
                }
                else
                {
                    aact[actnum].tmp1 = 3;
                    aact[actnum].vel_x = (-10 + MakeRandom() % 20) << 16;
                    aact[actnum].vel_y = (-(8 + MakeRandom() % 4)) << 16;
                }
                aact[actnum].sprite = 411;
                aact[actnum].sprite += (20 * aact[actnum].color);
            }
            if (opno2 == 24)
            {
                // Sets the other actor to state 3 like opno2 22, but with vel_x 0 to 19 and vel_y
                // -18 to -21 pixels and tmp2 at 424 pixels. Its sprite is 411 with no color shift,
                // and this actor's color is copied over.
                aact[xna_extra_actp].tmp2 = (424 << 16) + 4096 * 65536;
                aact[xna_extra_actp].tmp1 = 3;
                aact[xna_extra_actp].vel_x = (MakeRandom() % 20) << 16;
                aact[xna_extra_actp].vel_y = ((-(18 + MakeRandom() % 4))) << 16;
                aact[xna_extra_actp].sprite = 411;
                aact[xna_extra_actp].color = aact[actnum].color;

            }

            if (opno2 == 26)
            {
                // Copies this actor's position onto the actor at xna_extra_actp.
                aact[xna_extra_actp].pos_x = aact[actnum].pos_x;
                aact[xna_extra_actp].pos_y = aact[actnum].pos_y;
            }

        }
        if (opno == 10000)
        {
            // Group 10000 sets act_shokika_flag and still advances pc.
            act_shokika_flag = 1;
        }
        // Every path that does not return early moves pc past the three entries of this command.
        aact[actnum].pc += 3;
    }
}
}
