/*
 * Interprets opcodes from a script for actors: each handler reads its operands from seqbuf,
 * starting one word after the actor's pc. It then moves that pc past the whole instruction.
 * Handlers pass values through shared state. xna_workbuf carries arguments and results,
 * xna_extra_actp names the actor that make and the sys slots act on, and xna_global_flag carries a
 * hit test result to the next conditional jump.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace evsavia
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Parallel tables indexed by xna_workbuf[5], giving an enemy kind and its tile column and
        /// row.
        /// </summary>
        private int[] xna_arr_enemy_kind;
        private int[] xna_arr_enemy_x;
        private int[] xna_arr_enemy_y;
        /// <summary>
        /// Sprite records of eight ints each, starting at slot number times 8; asm_spritedataset
        /// fills the first seven.
        /// </summary>
        private int[] xna_spritedata_buf;
        /// <summary>
        /// Tables indexed by whole degrees 0 to 359; callers wrap the angle into that range before
        /// reading.
        /// </summary>
        private int[] k_circle_x;
        private int[] k_circle_y;
        private int[] xna_hentaiarr;
        private int[] bg_sprite_arr;

        /// <summary>
        /// Jumps to the single saved address in stack. No stack of addresses is kept, so only one
        /// return address is held at a time.
        /// </summary>
        private void asm_act_return(int actnum)
        {
            aact[actnum].pc = aact[actnum].stack;
        }
        /// <summary>
        /// A three-word instruction: the opcode, a group number opno, then a sub-operation opno2
        /// that selects the action within the group.
        /// </summary>
        private void asm_act_meirei(int actnum)
        {
            int pos = aact[actnum].pc; pos++;
            int opno = seqbuf[pos]; pos++;
            int opno2 = seqbuf[pos];
            if (opno == 0)
            {
                if (opno2 == 2)
                {
                    sub_target_lock(actnum);
                }
                if (opno2 == 3)
                {
                    sub_set_dir(actnum);
                }
                if (opno2 == 13)
                {
                    // Returns before the pc advance at the end, so the actor stays on this
                    // instruction.
                    end_flg = 1;
                    xna_next_flag = 1;
                    return;
                }
                if (opno2 == 4)
                {
                    int work = xna_workbuf[5];
                    // Wraps the angle into 0 to 359 before the table lookup, so -30 reads entry
                    // 330 and 400 reads entry 40.
                    while (work < 0) { work += 360; }
                    while (work > 359) { work -= 360; }
                    xna_workbuf[5] = k_circle_x[work];
                }
                if (opno2 == 5)
                {
                    int work = xna_workbuf[5];
                    while (work < 0) { work += 360; }
                    while (work > 359) { work -= 360; }
                    xna_workbuf[5] = k_circle_y[work];
                }
            }
            if (opno == 2)
            {
                // opno2 must be non-zero or the modulo throws.
                xna_workbuf[55] = MakeRandom() % opno2;
            }
            if (opno == 200)
            {
                if (opno2 == 4)
                {
                    // Puts the actor on an ellipse around its parent at angle tmp2. Each table
                    // value is multiplied by the radius, divided by 2048, then shifted into 16.16
                    // fixed point.
                    aact[actnum].cen_x = aact[aact[actnum].parent].pos_x;
                    aact[actnum].cen_y = aact[aact[actnum].parent].pos_y;
                    int offset;
                    int work = aact[actnum].tmp2;
                    while (work < 0) { work += 360; }
                    while (work > 359) { work -= 360; }

                    offset = k_circle_y[work] * aact[actnum].rad_y;
                    offset /= 2048;
                    offset *= 65536;
                    aact[actnum].pos_y = aact[actnum].cen_y + offset;


                    while (work < 0) { work += 360; }
                    while (work > 359) { work -= 360; }

                    offset = k_circle_x[work] * aact[actnum].rad_x;
                    offset /= 2048;
                    offset *= 65536;
                    aact[actnum].pos_x = aact[actnum].cen_x + offset;
                }
            }
            if (opno == 100)
            {//sub:make
                if (opno2 == 8)
                {//sub:make_def
                    // Sets up the actor in xna_extra_actp from enemy entry xna_workbuf[5]. The
                    // tile index times 16 plus 8 is the tile centre, and 4096 more is added before
                    // the 16.16 shift. Column 2 gives (40 + 4096) * 65536. The pixel sum must stay
                    // below 32768 to fit in an int.
                    aact[xna_extra_actp].tmp2 = xna_arr_enemy_kind[xna_workbuf[5]];
                    aact[xna_extra_actp].pos_x = (xna_arr_enemy_x[xna_workbuf[5]] * 16 + 8) * 65536 + 65536 * 4096;
                    aact[xna_extra_actp].pos_y = (xna_arr_enemy_y[xna_workbuf[5]] * 16 + 8) * 65536 + 65536 * 4096;
                }
            }
            aact[actnum].pc += 3;
        }

        private void asm_act_setsys(int actnum)
        {
            int pos = aact[actnum].pc; pos++;
            int n = seqbuf[pos];
            // Saves xna_extra_actp in slot n so that getsys can restore it later.
            xna_sys_act[n] = xna_extra_actp;
            aact[actnum].pc += 2;
        }
        private void asm_act_getsys(int actnum)
        {
            int pos = aact[actnum].pc; pos++;
            int n = seqbuf[pos];
            xna_extra_actp = xna_sys_act[n];
            aact[actnum].pc += 2;
        }
        private void asm_act_flgjump(int actnum)
        {
            //global_flag
            int pos = 0;
            int n = 0;
            // The flag is cleared when it is read, so each hit check leads to at most one jump.
            if (xna_global_flag == 1)
            {
                xna_global_flag = 0;
                pos = aact[actnum].pc; pos++;
                n = seqbuf[pos];
                // The operand is a byte offset and pc counts four-byte words, so 40 jumps to word
                // 10.
                n /= 4;
                aact[actnum].pc = n;
            }
            else
            {
                aact[actnum].pc += 2;
            }
        }
        private void asm_act_sprset(int actnum)
        {
            int pos = aact[actnum].pc; pos++;
            int sp_n = seqbuf[pos]; pos++;
            int l_buf = seqbuf[pos]; pos++;
            int l_x = seqbuf[pos]; pos++;
            int l_y = seqbuf[pos]; pos++;
            int l_size_x = seqbuf[pos]; pos++;
            int l_size_y = seqbuf[pos]; pos++;
            int l_cen_x = seqbuf[pos]; pos++;
            int l_cen_y = seqbuf[pos];
            // Operands in script order: slot, buffer, source x and y, size, then centre. The
            // instruction is nine words long.
            asm_spritedataset(sp_n, l_buf, l_x, l_y, l_size_x, l_size_y, l_cen_x, l_cen_y);
            aact[actnum].pc += 9;
        }
        private void asm_spritedataset(int c_num, int l_buf, int l_x, int l_y, int l_size_x, int l_size_y, int l_cen_x, int l_cen_y)
        {
            xna_spritedata_buf[c_num * 8] = l_buf;
            xna_spritedata_buf[c_num * 8 + 1] = l_x;
            xna_spritedata_buf[c_num * 8 + 2] = l_y;
            xna_spritedata_buf[c_num * 8 + 3] = l_size_x;
            xna_spritedata_buf[c_num * 8 + 4] = l_size_y;
            xna_spritedata_buf[c_num * 8 + 5] = l_cen_x;
            xna_spritedata_buf[c_num * 8 + 6] = l_cen_y;
            return;
        }
        private void asm_act_sound(int actnum)
        {
            // The operand is not used; only the two-word length matters here.
            aact[actnum].pc += 2;
        }
        private void asm_act_hitcheck(int actnum)
        {
            int pos = aact[actnum].pc; pos++;
            int n = seqbuf[pos];
            // The flag is cleared first, so a miss never leaves a stale 1 for asm_act_flgjump.
            xna_global_flag = 0;
            if (asm_act_hit_group(actnum, n) == 1)
            {
                xna_global_flag = 1;
            }
            aact[actnum].pc += 2;
        }
    }
}
