/*
 * Runs a small integer bytecode interpreter that drives game actors inside a 1280x720 XNA Game.
 * The constructor builds trig and glyph tables, loads the script and data arrays from content text
 * files, and then act_init clears all 2048 actor slots and starts one actor at script word 0. Each
 * frame, act_exe gives every live actor in slots 1 and up whose group is not paused a turn. In
 * that turn, sub_func_switch decodes the opcode at pc and calls an asm_act_ handler until a wait
 * or end stops it, and then the actor's separate animation script gets the same treatment.
 * Handlers share actor fields, the global xna_workbuf and xna_extra_actp.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace evsavia
{
	public partial class Game1 : Game
	{
		private GraphicsDeviceManager graphics;
		private SpriteBatch spBatch;
		private RenderTarget2D renderTarget;
		private RenderTarget2D renderTargetGame;
		private int screen_switch;
		private int screen_blt_mode;
		private Rectangle titleSafeArea;
		private Texture2D yurayuraTexture;
		private Effect yurayuraEffect;
		private GamePadState prevGPState1;
		private GamePadState prevGPState2;
		private GamePadState prevGPState3;
		private GamePadState prevGPState4;
		private SoundEffect se_m_se1;
		private SoundEffect se_m_se2;
		private SoundEffect se_m_se3;
		private SoundEffect se_m_se4;
		private SoundEffect se_m_se5;
		private SoundEffect se_m_se6;
		private SoundEffect se_m_se7;
		private SoundEffect se_m_se8;
		private SoundEffect se_m_se9;
		private SoundEffect se_m_sea;
		private SoundEffect se_m_seb;
		private SoundEffect se_m_sec;
		private SoundEffect se_m_sed;
		private SoundEffect se_m_see;
		private SoundEffect se_m_sef;
		private SoundEffect se_m_seg;
		private SoundEffect se_m_seh;
		private SoundEffect se_m_se_new1;
		private SoundEffect se_m_se_new2;
		private SoundEffect se_m_se_new3;
		private SoundEffect se_m_se_new4;
		private SoundEffect se_m_se_new5;
		private SoundEffect se_r_01;
		private SoundEffect se_r_02;
		private SoundEffect se_r_03;
		private SoundEffect se_r_04;
		private SoundEffect se_r_05;
		private SoundEffect se_r_06;
		private SoundEffect se_r_07;
		/// <summary>
		/// Cont, Trg and keyRep are button bit masks; GetKey* and the pad opcode AND a mask with
		/// them, so any shared bit counts.
		/// </summary>
		private int Cont;
		private int D_Joy;
		private int Joy;
		private int Trg;
		private int Back_key;
		private int Analog_left_kakudo;
		private int Analog_right_kakudo;
		private int keyRepWk;
		private int keyRep;
		private int boss_act_num;
		private int act_shokika_flag;
		/// <summary>
		/// Slot of the actor last made by ac_make or last found by a hit test; operand kind 15 and
		/// actlink address it.
		/// </summary>
		private int xna_extra_actp;
		private int xna_now_act_count;
		/// <summary>
		/// Set to 1 by an opcode to end the current actor's turn in act_exe; reset before each
		/// actor's main and animation runs.
		/// </summary>
		private int xna_next_flag;
		private int xna_game_cnt;
		private int xna_end_flg;
		private int xna_Cont;
		private int xna_Trg;
		private int xna_Back_key;
		private int xna_keyRep;
		private int xna_keyRepWk;
		private int xna_global_flag;
		/// <summary>
		/// Script words from seqbuf.txt; pc and stack hold word indices into it, while jump
		/// operands inside scripts are byte offsets that handlers divide by 4.
		/// </summary>
		private int[] seqbuf;
		private Matrix SpriteScale;
		private int now_act_count;
		private int max_act_count;
		private int next_flag;
		private int end_flg;
		private int score;
		private int hiscore;
		private int title_cursol;
		private Random rand;
		/// <summary>
		/// Actor slots, with kind 0 marking a free one; ac_make fills from slot 1 up and falls back
		/// to slot 0, and act_exe runs only slots 1 to 2047.
		/// </summary>
		public Game1.ACT[] aact;
		private int[] xna_sys_act;
		/// <summary>
		/// Script-global variables reached through operand kind 13; index 1 holds the live actor
		/// count, index 2 its peak, and a nonzero index 302 lets asm_xy_hit_group test sprites from
		/// 691 up.
		/// </summary>
		private int[] xna_workbuf;
		/// <summary>
		/// Per-group control word indexed by an actor's group; bit 0 set makes act_exe skip the
		/// group, so groups must stay within 0 to 31.
		/// </summary>
		private int[] xna_ActControl;
		public Game1()
		{
			this.graphics = new GraphicsDeviceManager(this);
			this.graphics.DeviceReset += this.GraphicsDevice_DeviceReset;
			this.graphics.PreferredBackBufferWidth = 1280;
			this.graphics.PreferredBackBufferHeight = 720;
			// DeviceReset is raised only on later size changes, so the first 1280x720 window starts unscaled.
			this.SpriteScale = Matrix.Identity;
			this.Content.RootDirectory = "Content";
			this.rand = new Random();
			this.aact = new Game1.ACT[2048];
			this.xna_sys_act = new int[32];
			this.xna_workbuf = new int[1024];
			this.xna_ActControl = new int[32];
			this.xna_DrawAct = new int[2048];
			this.se_number = new int[64];
			// Sprite numbers from 4094 up are drawn by act_blt's special cases and have no entry.
			this.xna_spritedata_buf = new int[4094 * 8];
			this.xna_hentaiarr = new int[65536];
			this.k_circle_x = new int[360];
			this.k_circle_y = new int[360];
			// Headings are whole degrees: 0 right, 90 down, 180 left, 270 up. circle_x/circle_y
			// hold the unit velocity in 16.16, k_circle_x/k_circle_y the same scaled to 2048.
			for (int a = 0; a < 360; a++)
			{
				// For a = 90, cos is 0 and sin 1, giving circle_y[90] = 65536 and k_circle_y[90] =
				// 2048, a step straight down.
				double rad = a * Math.PI / 180.0;
				this.circle_x[a] = (int)Math.Round(Math.Cos(rad) * 65536.0);
				this.circle_y[a] = (int)Math.Round(Math.Sin(rad) * 65536.0);
				this.k_circle_x[a] = (int)Math.Round(Math.Cos(rad) * 2048.0);
				this.k_circle_y[a] = (int)Math.Round(Math.Sin(rad) * 2048.0);
			}
			// table2048x2048[c, d] is the heading, 0..90, of a point c cells across and d down.
			for (int c = 0; c < 256; c++)
			{
				for (int d = 0; d < 256; d++)
				{
					// For c = 1, d = 1 the heading is 45; Atan2(0, 0) is 0, so the origin cell
					// reads as heading 0.
					this.table2048x2048[c, d] = (int)Math.Round(Math.Atan2(d, c) * 180.0 / Math.PI);
				}
			}
			// Glyphs sit on a plain grid in png_font clear of the hard-coded digit cells: the 62
			// 16x16 characters from the space on in rows of 16 from y 48, the 64x64 digits from x 256.
			this.spr_font16x16 = new int[62 * 2];
			for (int i = 0; i < 62; i++)
			{
				// Glyph 17 lands at x 16, y 64: column 17 % 16 = 1, row 17 / 16 = 1 below y 48.
				this.spr_font16x16[i * 2] = i % 16 * 16;
				this.spr_font16x16[i * 2 + 1] = 48 + i / 16 * 16;
			}
			this.spr_font64x64 = new int[10 * 2];
			for (int i = 0; i < 10; i++)
			{
				// Only x is set, so every digit sits at y 0; digit 3 starts at x 448.
				this.spr_font64x64[i * 2] = 256 + i * 64;
			}
			// All script and table files are parsed before act_init and game_init so the first
			// actor has its script; a missing file or a bad word makes the constructor throw.
			this.seqbuf = this.read_int_file("seqbuf.txt");
			// Carriage returns are stripped first so CRLF and LF files split into the same lines.
			this.arr_grpmoji = this.read_content_text("grpmoji.txt").Replace("\r", "").Split('\n');
			this.xna_arr_enemy_kind = this.read_int_file("enemy_kind.txt");
			this.xna_arr_enemy_x = this.read_int_file("enemy_x.txt");
			this.xna_arr_enemy_y = this.read_int_file("enemy_y.txt");
			this.bg_sprite_arr = this.read_int_file("bg_sprite.txt");
			this.act_init();
			this.game_init();
		}
		private string read_content_text(string name)
		{
			// Opens the file under the content root through TitleContainer and reads it whole; the
			// using block disposes the reader and with it the stream.
			using (StreamReader reader = new StreamReader(TitleContainer.OpenStream(Path.Combine(this.Content.RootDirectory, name))))
			{
				return reader.ReadToEnd();
			}
		}
		private int[] read_int_file(string name)
		{
			return Game1.parse_int_words(this.read_content_text(name));
		}
		// Script words are decimal integers, a leading minus allowed, separated by white space or
		// commas; // starts a comment that runs to the end of its line.
		private static int[] parse_int_words(string text)
		{
			var words = new System.Collections.Generic.List<int>();
			foreach (string line in text.Split('\n'))
			{
				int comment = line.IndexOf("//");
				string code = comment < 0 ? line : line.Substring(0, comment);
				foreach (string word in code.Split(new char[] { ' ', '\t', '\r', ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					// A word that is not a decimal int, hex included, throws FormatException or
					// OverflowException out of the constructor.
					words.Add(int.Parse(word, System.Globalization.CultureInfo.InvariantCulture));
				}
			}
			return words.ToArray();
		}
		private void act_exit()
		{
		}
		/// <summary>
		/// Clears every actor slot, the global buffers, the group controls and script input, then
		/// starts the first actor; toumei starts at 31, matching end and ac_make.
		/// </summary>
		private void act_init()
		{
			int i = 0;
			while (i < 32)
			{
				this.xna_sys_act[i] = 0;
				i++;
			}
			int j = 0;
			while (j < 2048)
			{
				this.aact[j].pc = 0;
				this.aact[j].kind = 0;
				this.aact[j].group = 0;
				this.aact[j].pos_x = 0;
				this.aact[j].pos_y = 0;
				this.aact[j].pos_z = 0;
				this.aact[j].sprite = 0;
				this.aact[j].put_flag = 0;
				this.aact[j].vel_x = 0;
				this.aact[j].vel_y = 0;
				this.aact[j].sts = 0;
				this.aact[j].cnt = 0;
				this.aact[j].hp = 0;
				this.aact[j].score = 0;
				this.aact[j].tmp1 = 0;
				this.aact[j].tmp2 = 0;
				this.aact[j].tmp3 = 0;
				this.aact[j].tmp4 = 0;
				this.aact[j].hit_x = 0;
				this.aact[j].hit_y = 0;
				this.aact[j].wait = 0;
				this.aact[j].anmwait = 0;
				this.aact[j].old_x = 0;
				this.aact[j].old_y = 0;
				this.aact[j].stack = 0;
				this.aact[j].cen_x = 0;
				this.aact[j].cen_y = 0;
				this.aact[j].rad_x = 0;
				this.aact[j].rad_y = 0;
				this.aact[j].ang_x = 0;
				this.aact[j].ang_y = 0;
				this.aact[j].anime = 0;
				this.aact[j].pal = 0;
				this.aact[j].toumei = 31;
				this.aact[j].anm_cnt = 0;
				this.aact[j].zoom_x = 0;
				this.aact[j].zoom_y = 0;
				this.aact[j].kaiten = 0;
				this.aact[j].spr2 = 0;
				this.aact[j].spr3 = 0;
				this.aact[j].color = 0;
				this.aact[j].parent = 0;
				this.aact[j].child = 0;
				this.aact[j].hentai = 0;
				j++;
			}
			int k = 0;
			while (k < 1024)
			{
				this.xna_workbuf[k] = 0;
				k++;
			}
			this.xna_now_act_count = 0;
			this.xna_workbuf[1] = 0;
			this.xna_workbuf[2] = 0;
			this.xna_next_flag = 0;
			int l = 0;
			while (l < 32)
			{
				this.xna_ActControl[l] = 0;
				l++;
			}
			this.xna_Cont = 0;
			this.xna_Trg = 0;
			this.xna_Back_key = 0;
			// Group 0 with kind_no 0 gives pc 0, so execution begins at the first script word; the
			// actor lands in slot 1 and both workbuf counters become 1.
			this.ac_make(0, 0);
			this.xna_end_flg = 0;
		}
		/// <summary>
		/// Claims the lowest free slot from 1 up, or slot 0 when all 2047 are taken, and marks it
		/// live. kind_no is a byte offset, so pc = kind_no &gt;&gt; 2 and kind_no 40 starts at word
		/// 10. Only pc, group, toumei and the links are set; other fields keep the zeros that end
		/// or act_init left, and the counters rise even when slot 0 is reused.
		/// </summary>
		private void ac_make(int group_no, int kind_no)
		{
			int i = 1;
			while (i < 2048)
			{
				if (this.aact[i].kind == 0)
				{
					break;
				}
				i++;
			}
			if (i == 2048)
			{
				i = 0;
			}
			this.aact[i].kind = 1;
			this.aact[i].group = group_no;
			this.aact[i].pc = kind_no >> 2;
			this.aact[i].toumei = 31;
			this.aact[i].parent = 0;
			this.aact[i].child = 0;
			this.xna_now_act_count++;
			this.xna_workbuf[1]++;
			if (this.xna_workbuf[1] > this.xna_workbuf[2])
			{
				this.xna_workbuf[2] = this.xna_workbuf[1];
			}
			// Following opcodes reach the new actor through this, for example actlink or a calc
			// operand of kind 15.
			this.xna_extra_actp = i;
		}
		private void act_get_key()
		{
		}
		private uint GetKeyCnt(int key)
		{
			return (uint)(this.Cont & key);
		}
		private uint GetKeyTrg(int key)
		{
			return (uint)(this.Trg & key);
		}
		private uint GetKeyRep(int key)
		{
			return (uint)(this.keyRep & key);
		}
		private int MakeRandom()
		{
			// Random.Next(65535) yields 0 to 65534; 65535 itself never comes back.
			return this.rand.Next(65535);
		}
		private int get_gallery_flag(int flag)
		{
			return 0;
		}
		private void sound_init()
		{
		}
		private void sound_meirei(int kind, int num, int mode)
		{
		}
		private void sound_end()
		{
		}
		/// <summary>
		/// Runs one frame of scripts. Slots go in ascending order, so an actor made during the pass
		/// in a slot above its maker runs this same frame, while one in a lower slot first runs
		/// next frame.
		/// </summary>
		private void act_exe()
		{
			for (int i = 1; i < 2048; i++)
			{
				// Only bit 0 pauses: act_pause stores 4 for flag 4, and that leaves the group
				// running here.
				int paused = this.xna_ActControl[this.aact[i].group] & 1;
				if (paused == 0 && this.aact[i].kind != 0)
				{
					this.xna_next_flag = 0;
					// pal steps one toward zero on every frame the actor runs, so 3 reaches 0
					// after three frames.
					if (this.aact[i].pal > 0)
					{
						this.aact[i].pal--;
					}
					else
					{
						if (this.aact[i].pal < 0)
						{
							this.aact[i].pal++;
						}
					}
					while (true)
					{
						if (this.xna_next_flag == 1)
						{
							break;
						}
						// A wait of N set in frame f reaches 0 in frame f+N, and the script
						// resumes there. For wait 3, frames f+1 and f+2 stop at 2 and 1, and frame
						// f+3 reaches 0 and goes on; wait 0 and wait 1 both resume next frame.
						if (this.aact[i].wait != 0)
						{
							this.aact[i].wait--;
							if (this.aact[i].wait != 0)
							{
								break;
							}
						}
						this.sub_func_switch(i);
					}
					// The animation script gets its turn by swapping anime and anmwait into pc and
					// wait, so every opcode handler serves it unchanged; an actor its main script
					// ended has anime 0 and skips this.
					if (this.aact[i].anime != 0)
					{
						this.xna_next_flag = 0;
						int savedPc = this.aact[i].pc;
						int savedWait = this.aact[i].wait;
						this.aact[i].pc = this.aact[i].anime;
						this.aact[i].wait = this.aact[i].anmwait;
						for (;;)
						{
							if (this.xna_next_flag == 1)
							{
								break;
							}
							if (this.aact[i].wait != 0)
							{
								this.aact[i].wait--;
								if (this.aact[i].wait != 0)
								{
									break;
								}
							}
							this.sub_func_switch(i);
						}
						// If the animation script ran end, the actor was cleared and its slot stays
						// clear, so an actor made there later does not inherit the old wait.
						if (this.aact[i].kind != 0)
						{
							this.aact[i].anime = this.aact[i].pc;
							this.aact[i].anmwait = this.aact[i].wait;
							this.aact[i].pc = savedPc;
							this.aact[i].wait = savedWait;
						}
					}
				}
			}
		}
		/// <summary>
		/// Frees the slot by zeroing every field, toumei back to 31, so ac_make can reuse it
		/// without resetting fields, and lowers both live counters. parent and child links in other
		/// actors that name this slot are left as they are.
		/// </summary>
		private void end(int actp)
		{
			this.aact[actp].pc = 0;
			this.aact[actp].kind = 0;
			this.aact[actp].group = 0;
			this.aact[actp].pos_x = 0;
			this.aact[actp].pos_y = 0;
			this.aact[actp].pos_z = 0;
			this.aact[actp].sprite = 0;
			this.aact[actp].put_flag = 0;
			this.aact[actp].vel_x = 0;
			this.aact[actp].vel_y = 0;
			this.aact[actp].sts = 0;
			this.aact[actp].cnt = 0;
			this.aact[actp].hp = 0;
			this.aact[actp].score = 0;
			this.aact[actp].tmp1 = 0;
			this.aact[actp].tmp2 = 0;
			this.aact[actp].tmp3 = 0;
			this.aact[actp].tmp4 = 0;
			this.aact[actp].hit_x = 0;
			this.aact[actp].hit_y = 0;
			this.aact[actp].wait = 0;
			this.aact[actp].anmwait = 0;
			this.aact[actp].old_x = 0;
			this.aact[actp].old_y = 0;
			this.aact[actp].stack = 0;
			this.aact[actp].cen_x = 0;
			this.aact[actp].cen_y = 0;
			this.aact[actp].rad_x = 0;
			this.aact[actp].rad_y = 0;
			this.aact[actp].ang_x = 0;
			this.aact[actp].ang_y = 0;
			this.aact[actp].anime = 0;
			this.aact[actp].pal = 0;
			this.aact[actp].toumei = 31;
			this.aact[actp].anm_cnt = 0;
			this.aact[actp].zoom_x = 0;
			this.aact[actp].zoom_y = 0;
			this.aact[actp].kaiten = 0;
			this.aact[actp].spr2 = 0;
			this.aact[actp].spr3 = 0;
			this.aact[actp].color = 0;
			this.aact[actp].parent = 0;
			this.aact[actp].child = 0;
			this.aact[actp].hentai = 0;
			this.xna_now_act_count--;
			this.xna_workbuf[1]--;
		}
		/// <summary>
		/// flg 0 resumes a group, 1 pauses it and 4 stores 4, which act_exe does not treat as
		/// paused. Any other flg ends every live actor of the group in slots 1 to 2047 except the
		/// caller, so the calling script goes on, and then clears the group's control.
		/// </summary>
		private void act_pause(int actp, int pause_group, int flg)
		{
			if (flg == 0)
			{
				this.xna_ActControl[pause_group] = 0;
				return;
			}
			if (flg == 1)
			{
				this.xna_ActControl[pause_group] = 1;
				return;
			}
			if (flg == 4)
			{
				this.xna_ActControl[pause_group] = 4;
				return;
			}
			for (int i = 1; i < 2048; i++)
			{
				if (this.aact[i].kind != 0 && this.aact[i].group == pause_group && i != actp)
				{
					this.end(i);
				}
			}
			this.xna_ActControl[pause_group] = 0;
		}
		private void sub_func_switch(int actp)
		{
			// Each opcode reads its operands from the words after pc and advances pc itself. Wait
			// (1), end (2) and the opcodes with no effect set xna_next_flag; a script that reaches
			// none of them keeps act_exe's loop running on the same actor within one frame.
			int command = this.seqbuf[this.aact[actp].pc];
			switch (command)
			{
			case 4:
				// A goto returns without ending the turn, so a script loop must pass through a
				// wait or end, or act_exe never leaves this actor.
				this.asm_act_goto(actp);
				return;
			// Listed opcodes fall through with no effect and leave pc unchanged. Like an unknown
			// opcode, one ends the actor's turn below, so the actor stays on that word.
			case 5:
			case 7:
			case 8:
			case 10:
			case 11:
			case 12:
			case 13:
			case 14:
			case 17:
			case 19:
			case 20:
			case 21:
			case 24:
			case 27:
			case 28:
			case 30:
			case 40:
				break;
			case 6:
				this.asm_act_make(actp);
				return;
			case 9:
				this.asm_act_calc(actp);
				return;
			case 15:
				this.asm_act_if(actp);
				return;
			case 16:
				this.asm_act_pad(actp);
				return;
			case 18:
				this.asm_act_cg(actp);
				return;
			case 22:
				this.asm_act_anmset(actp);
				return;
			case 23:
				this.asm_act_actlink(actp);
				return;
			case 25:
				this.asm_act_gosub(actp);
				return;
			case 26:
				this.asm_act_return(actp);
				return;
			case 29:
				this.asm_act_pause(actp);
				return;
			case 31:
				this.asm_act_meirei(actp);
				return;
			case 32:
				this.asm_act_setsys(actp);
				return;
			case 33:
				this.asm_act_getsys(actp);
				return;
			case 34:
				this.asm_act_hitcheck(actp);
				return;
			case 35:
				this.asm_act_flgjump(actp);
				return;
			case 36:
				this.asm_act_sprset(actp);
				return;
			case 37:
				this.asm_act_sound(actp);
				return;
			case 38:
				this.asm_act_sujilabel(actp);
				return;
			case 39:
				this.asm_act_meirei2(actp);
				return;
			case 41:
				this.asm_act_mapset(actp);
				return;
			default:
				switch (command)
				{
				case 1:
					this.asm_act_wait(actp);
					// asm_act_wait has already moved pc past its operand, so the script resumes on
					// the next opcode when the wait runs out.
					this.xna_next_flag = 1;
					return;
				case 2:
					this.xna_next_flag = 1;
					this.asm_act_end(actp);
					return;
				}
				break;
			}
			this.xna_next_flag = 1;
		}
		/// <summary>
		/// One-word opcode that only steps over itself.
		/// </summary>
		private void asm_act_cg(int actnum)
		{
			this.aact[actnum].pc++;
		}
		/// <summary>
		/// Tests the actor against each live actor of l_group with nonzero hit_x, other than
		/// itself, and returns 1 at the first overlap in slot order, leaving that slot in
		/// xna_extra_actp; an actor with hit_x 0 never hits.
		/// </summary>
		private int asm_act_hit_group(int actnum, int l_group)
		{
			// Minus binds tighter than >>, so this is (pos_x - 268435456) >> 16, the 16.16
			// position less 4096 whole units: pos_x = 268435456 + 100 * 65536 gives 100.
			int myX = this.aact[actnum].pos_x - 268435456 >> 16;
			int myY = this.aact[actnum].pos_y - 268435456 >> 16;
			int myHitX = this.aact[actnum].hit_x;
			if (myHitX == 0)
			{
				return 0;
			}
			for (int i = 0; i < 2048; i++)
			{
				if (this.aact[i].kind != 0 && this.aact[i].group == l_group && this.aact[i].hit_x != 0 && i != actnum)
				{
					int dx = myX - (this.aact[i].pos_x - 268435456 >> 16);
					int dy = myY - (this.aact[i].pos_y - 268435456 >> 16);
					// hit_y 999 on either actor switches to a circle test with hit_x as radius: dx
					// 30 and dy 40 against radii 20 + 31 give 2500 < 2601, a hit. Otherwise hit_x
					// and hit_y are box half-sizes.
					if (this.aact[i].hit_y == 999 || this.aact[actnum].hit_y == 999)
					{
						dx *= dx;
						dy *= dy;
						int range = myHitX + this.aact[i].hit_x;
						range *= range;
						if (dx + dy < range)
						{
							this.xna_extra_actp = i;
							return 1;
						}
					}
					else
					{
						if (dx < 0)
						{
							dx = -dx;
						}
						if (dy < 0)
						{
							dy = -dy;
						}
						int rangeX = this.aact[actnum].hit_x + this.aact[i].hit_x;
						int rangeY = this.aact[actnum].hit_y + this.aact[i].hit_y;
						// The compare is strict, so boxes whose edges just touch, with dx equal to
						// rangeX, do not hit.
						if (dx < rangeX && dy < rangeY)
						{
							this.xna_extra_actp = i;
							return 1;
						}
					}
				}
			}
			return 0;
		}
		/// <summary>
		/// Circle test of a point against an enemy with a fixed own radius of 100 plus e_hit_x,
		/// leaving xna_extra_actp alone; centers 120 apart with e_hit_x 30 give 14400 &lt; 16900, a
		/// hit.
		/// </summary>
		private int huujicheck(int ex, int ey, int my_px, int my_py, int e_hit_x)
		{
			int enemyX = ex - 268435456 >> 16;
			int enemyY = ey - 268435456 >> 16;
			int myX = my_px - 268435456 >> 16;
			int myY = my_py - 268435456 >> 16;
			int myHit = 100;
			int dx = myX - enemyX;
			int dy = myY - enemyY;
			dx *= dx;
			dy *= dy;
			int range = myHit + e_hit_x;
			range *= range;
			if (dx + dy < range)
			{
				return 1;
			}
			return 0;
		}
		/// <summary>
		/// Circle test of a point with radius my_phit_x against live actors of l_group with nonzero
		/// hit_x, slot 0 included and none skipped; the first hit in slot order goes into
		/// xna_extra_actp.
		/// </summary>
		private int act_hit_en_group(int my_px, int my_py, int my_phit_x, int l_group)
		{
			int myX = my_px - 268435456 >> 16;
			int myY = my_py - 268435456 >> 16;
			int myHit = my_phit_x;
			for (int i = 0; i < 2048; i++)
			{
				if (this.aact[i].kind != 0 && this.aact[i].group == l_group && this.aact[i].hit_x != 0)
				{
					int dx = myX - (this.aact[i].pos_x - 268435456 >> 16);
					int dy = myY - (this.aact[i].pos_y - 268435456 >> 16);
					dx *= dx;
					dy *= dy;
					int range = myHit + this.aact[i].hit_x;
					range *= range;
					if (dx + dy < range)
					{
						this.xna_extra_actp = i;
						return 1;
					}
				}
			}
			return 0;
		}
		/// <summary>
		/// Box test of a point against a box centered 16 units above each group-4 actor with
		/// half-height 16, skipping sprites 551 and 552; px and py are raw positions, but hit_x and
		/// hit_y are whole units. kind is not checked, but a freed slot has group 0 and hit_x 0, so
		/// it never matches.
		/// </summary>
		private int ninjaheadhit(int px, int py, int hit_x, int hit_y)
		{
			int result = 0;
			px = (px - 268435456 >> 16);
			py = (py - 268435456 >> 16);
			for (int i = 0; i < 2048; i++)
			{
				if (this.aact[i].group == 4 && this.aact[i].hit_x != 0 && this.aact[i].sprite != 551 && this.aact[i].sprite != 552)
				{
					int ex = this.aact[i].pos_x - 268435456 >> 16;
					int ey = this.aact[i].pos_y - 268435456 >> 16;
					result = this.hit_xy_xy(px, py, hit_x, hit_y, ex, ey - 16, this.aact[i].hit_x, 16);
					if (result == 1)
					{
						return 1;
					}
				}
			}
			return 0;
		}
		/// <summary>
		/// Overlap of two axis-aligned boxes given by centers and half-sizes: centers 10 apart in x
		/// with half-widths 4 and 6 give dx 10, not below 10, so no hit.
		/// </summary>
		private int hit_xy_xy(int px, int py, int hitx, int hity, int ex, int ey, int hitex, int hitey)
		{
			int dx = px - ex;
			int dy = py - ey;
			if (dx < 0)
			{
				dx = -dx;
			}
			if (dy < 0)
			{
				dy = -dy;
			}
			if (dx < hitx + hitex && dy < hity + hitey)
			{
				return 1;
			}
			return 0;
		}
		/// <summary>
		/// Box test of a point against live actors of l_group with nonzero hit_x, sts other than 1
		/// and sprite other than 281; sprites from 691 up count only when workbuf[302] is nonzero.
		/// It does not stop at the first hit: each actor struck is replaced by a new group-13 actor
		/// and ended, and the result is 1 if any were hit.
		/// </summary>
		private int asm_xy_hit_group(int px, int py, int hitx, int hity, int l_group)
		{
			int result = 0;
			int myX = px - 268435456 >> 16;
			int myY = py - 268435456 >> 16;
			int hitWidth = hitx;
			int hitHeight = hity;
			for (int i = 0; i < 2048; i++)
			{
				if (this.aact[i].sts != 1 && this.aact[i].kind != 0 && this.aact[i].group == l_group && this.aact[i].hit_x != 0 && this.aact[i].sprite != 281 && (this.xna_workbuf[302] != 0 || this.aact[i].sprite < 691))
				{
					int dx = myX - (this.aact[i].pos_x - 268435456 >> 16);
					int dy = myY - (this.aact[i].pos_y - 268435456 >> 16);
					if (dx < 0)
					{
						dx = -dx;
					}
					if (dy < 0)
					{
						dy = -dy;
					}
					int rangeX = hitWidth + this.aact[i].hit_x;
					int rangeY = hitHeight + this.aact[i].hit_y;
					if (dx < rangeX && dy < rangeY)
					{
						// kind_no 8 starts the new actor at word 2; xna_extra_actp now names this
						// new actor, not the one hit, and because it is made before end(i) it
						// cannot take slot i.
						this.ac_make(13, 8);
						this.aact[this.xna_extra_actp].pos_x = this.aact[i].pos_x;
						this.aact[this.xna_extra_actp].pos_y = this.aact[i].pos_y;
						// The new actor heads back along the hit actor's path at three times its
						// speed.
						this.aact[this.xna_extra_actp].vel_x = this.aact[i].vel_x * -3;
						this.aact[this.xna_extra_actp].vel_y = this.aact[i].vel_y * -3;
						// The heading uses the constructor's degrees. A hit actor with vel_y 65536
						// gives new vel_y -196608 and Atan2 -90, stored as 270; zero velocity
						// gives 0, and the cast truncates toward zero.
						double angle = Math.Atan2(this.aact[this.xna_extra_actp].vel_y, this.aact[this.xna_extra_actp].vel_x);
						int degree = (int)(angle * 180.0 / Math.PI);
						if (degree > 359)
						{
							degree -= 360;
						}
						if (degree < 0)
						{
							degree += 360;
						}
						this.aact[this.xna_extra_actp].kaiten = degree;
						result = 1;
						this.end(i);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Two-word opcode; its operand is a byte offset, so 40 jumps to pc 10.
		/// </summary>
		private void asm_act_goto(int actnum)
		{
			int pos = this.aact[actnum].pc;
			pos++;
			int target = this.seqbuf[pos];
			target /= 4;
			this.aact[actnum].pc = target;
		}
		/// <summary>
		/// Two words, opcode and frame count; pc moves past both before act_exe starts counting the
		/// wait down.
		/// </summary>
		private void asm_act_wait(int actnum)
		{
			int pos = this.aact[actnum].pc;
			pos++;
			int waitCount = this.seqbuf[pos];
			this.aact[actnum].wait = waitCount;
			this.aact[actnum].pc += 2;
		}
		/// <summary>
		/// Seven words: opcode, left kind and param, compare op, right kind and param, byte-offset
		/// target. Op 5 jumps when the sides differ, 6 when equal, 7 when left is greater, 8 when
		/// less, 9 when the AND is nonzero and 10 when the OR is nonzero; any other op never jumps.
		/// </summary>
		private void asm_act_if(int actnum)
		{
			int pos = 0;
			int leftKind = 0;
			int leftParam = 0;
			int op = 0;
			int rightKind = 0;
			int rightParam = 0;
			int jumpTarget = 0;
			int leftValue = 0;
			int rightValue = 0;
			int matched = 0;
			int bits = 0;
			pos = this.aact[actnum].pc;
			pos++;
			leftKind = this.seqbuf[pos];
			pos++;
			leftParam = this.seqbuf[pos];
			pos++;
			op = this.seqbuf[pos];
			pos++;
			rightKind = this.seqbuf[pos];
			pos++;
			rightParam = this.seqbuf[pos];
			pos++;
			jumpTarget = this.seqbuf[pos];
			leftValue = this.asm_get_kind(leftKind, leftParam, actnum);
			rightValue = this.asm_get_kind(rightKind, rightParam, actnum);
			matched = 0;
			switch (op)
			{
			case 5:
				if (leftValue != rightValue)
				{
					matched = 1;
				}
				break;
			case 6:
				if (leftValue == rightValue)
				{
					matched = 1;
				}
				break;
			case 7:
				if (leftValue > rightValue)
				{
					matched = 1;
				}
				break;
			case 8:
				if (leftValue < rightValue)
				{
					matched = 1;
				}
				break;
			case 9:
				bits = (leftValue & rightValue);
				if (bits != 0)
				{
					matched = 1;
				}
				break;
			case 10:
				bits = (leftValue | rightValue);
				if (bits != 0)
				{
					matched = 1;
				}
				break;
			}
			if (matched == 1)
			{
				this.aact[actnum].pc = jumpTarget / 4;
				return;
			}
			// With no match, pc steps over all seven words.
			this.aact[actnum].pc += 7;
		}
		/// <summary>
		/// Resolves an operand: kind 11 is the literal itself, 12 a field of this actor, 13 a
		/// workbuf slot, 15 a field of the xna_extra_actp actor, 16 of the parent and 17 of the
		/// child; any other kind reads 0, and a link of 0 reads slot 0.
		/// </summary>
		private int asm_get_kind(int get_kind_kind, int get_kind_pa, int actnum)
		{
			if (get_kind_kind != 16)
			{
				if (get_kind_kind != 17)
				{
					switch (get_kind_kind)
					{
					case 11:
						return get_kind_pa;
					case 12:
						return this.asm_getactpal(actnum, get_kind_pa);
					case 13:
						return this.xna_workbuf[get_kind_pa];
					case 15:
						return this.asm_getactpal(this.xna_extra_actp, get_kind_pa);
					}
					return 0;
				}
				return this.asm_getactpal(this.aact[actnum].child, get_kind_pa);
			}
			return this.asm_getactpal(this.aact[actnum].parent, get_kind_pa);
		}
		/// <summary>
		/// Reads actor field number pal; field 0 (pc) and numbers with no case, such as 16, 25, 26,
		/// 28, 31, 32 and 35 to 40, read as 0.
		/// </summary>
		private int asm_getactpal(int actnum, int pal)
		{
			int result;
			switch (pal)
			{
			case 1:
				result = this.aact[actnum].group;
				break;
			case 2:
				result = this.aact[actnum].put_flag;
				break;
			case 3:
				result = this.aact[actnum].pos_x;
				break;
			case 4:
				result = this.aact[actnum].pos_y;
				break;
			case 5:
				result = this.aact[actnum].pos_z;
				break;
			case 6:
				result = this.aact[actnum].sprite;
				break;
			case 7:
				result = this.aact[actnum].wait;
				break;
			case 8:
				result = this.aact[actnum].vel_x;
				break;
			case 9:
				result = this.aact[actnum].vel_y;
				break;
			case 10:
				result = this.aact[actnum].anime;
				break;
			case 11:
				result = this.aact[actnum].anmwait;
				break;
			case 12:
				result = this.aact[actnum].stack;
				break;
			case 13:
				result = this.aact[actnum].hit_x;
				break;
			case 14:
				result = this.aact[actnum].hit_y;
				break;
			case 15:
				result = this.aact[actnum].hp;
				break;
			case 17:
				result = this.aact[actnum].zoom_x;
				break;
			case 18:
				result = this.aact[actnum].zoom_y;
				break;
			case 19:
				result = this.aact[actnum].cen_x;
				break;
			case 20:
				result = this.aact[actnum].cen_y;
				break;
			case 21:
				result = this.aact[actnum].tmp1;
				break;
			case 22:
				result = this.aact[actnum].score;
				break;
			case 23:
				result = this.aact[actnum].rad_x;
				break;
			case 24:
				result = this.aact[actnum].rad_y;
				break;
			case 27:
				result = this.aact[actnum].tmp2;
				break;
			case 29:
				result = this.aact[actnum].old_x;
				break;
			case 30:
				result = this.aact[actnum].old_y;
				break;
			case 33:
				result = this.aact[actnum].ang_x;
				break;
			case 34:
				result = this.aact[actnum].ang_y;
				break;
			case 41:
				result = this.aact[actnum].tmp3;
				break;
			case 42:
				result = this.aact[actnum].tmp4;
				break;
			case 43:
				result = this.aact[actnum].sts;
				break;
			case 44:
				result = this.aact[actnum].cnt;
				break;
			case 45:
				result = this.aact[actnum].pal;
				break;
			case 46:
				result = this.aact[actnum].toumei;
				break;
			case 47:
				result = this.aact[actnum].kaiten;
				break;
			case 48:
				result = this.aact[actnum].hentai;
				break;
			case 49:
				result = this.aact[actnum].spr2;
				break;
			case 50:
				result = this.aact[actnum].spr3;
				break;
			case 51:
				result = this.aact[actnum].color;
				break;
			default:
				result = 0;
				break;
			}
			return result;
		}
		/// <summary>
		/// Writes field number pal with asm_getactpal's numbering plus field 0, which sets pc
		/// directly as a word index with no division by 4; unknown numbers are ignored.
		/// </summary>
		private void asm_setactpal(int actnum, int pal, int num)
		{
			switch (pal)
			{
			case 0:
				this.aact[actnum].pc = num;
				return;
			case 1:
				this.aact[actnum].group = num;
				return;
			case 2:
				this.aact[actnum].put_flag = num;
				return;
			case 3:
				this.aact[actnum].pos_x = num;
				return;
			case 4:
				this.aact[actnum].pos_y = num;
				return;
			case 5:
				this.aact[actnum].pos_z = num;
				return;
			case 6:
				this.aact[actnum].sprite = num;
				return;
			case 7:
				this.aact[actnum].wait = num;
				return;
			case 8:
				this.aact[actnum].vel_x = num;
				return;
			case 9:
				this.aact[actnum].vel_y = num;
				return;
			case 10:
				this.aact[actnum].anime = num;
				return;
			case 11:
				this.aact[actnum].anmwait = num;
				return;
			case 12:
				this.aact[actnum].stack = num;
				return;
			case 13:
				this.aact[actnum].hit_x = num;
				return;
			case 14:
				this.aact[actnum].hit_y = num;
				return;
			case 15:
				this.aact[actnum].hp = num;
				return;
			case 17:
				this.aact[actnum].zoom_x = num;
				return;
			case 18:
				this.aact[actnum].zoom_y = num;
				return;
			case 19:
				this.aact[actnum].cen_x = num;
				return;
			case 20:
				this.aact[actnum].cen_y = num;
				return;
			case 21:
				this.aact[actnum].tmp1 = num;
				return;
			case 22:
				this.aact[actnum].score = num;
				return;
			case 23:
				this.aact[actnum].rad_x = num;
				return;
			case 24:
				this.aact[actnum].rad_y = num;
				return;
			case 27:
				this.aact[actnum].tmp2 = num;
				return;
			case 29:
				this.aact[actnum].old_x = num;
				return;
			case 30:
				this.aact[actnum].old_y = num;
				return;
			case 33:
				this.aact[actnum].ang_x = num;
				return;
			case 34:
				this.aact[actnum].ang_y = num;
				return;
			case 41:
				this.aact[actnum].tmp3 = num;
				return;
			case 42:
				this.aact[actnum].tmp4 = num;
				return;
			case 43:
				this.aact[actnum].sts = num;
				return;
			case 44:
				this.aact[actnum].cnt = num;
				return;
			case 45:
				this.aact[actnum].pal = num;
				return;
			case 46:
				this.aact[actnum].toumei = num;
				return;
			case 47:
				this.aact[actnum].kaiten = num;
				return;
			case 48:
				this.aact[actnum].hentai = num;
				return;
			case 49:
				this.aact[actnum].spr2 = num;
				return;
			case 50:
				this.aact[actnum].spr3 = num;
				return;
			case 51:
				this.aact[actnum].color = num;
				return;
			default:
				return;
			}
		}
		/// <summary>
		/// Six words: opcode, destination kind and param, op, source kind and param. It reads the
		/// destination's current value, combines it with the source and writes it back; a
		/// destination kind outside 12, 13, 15, 16 and 17, such as literal 11, reads 0 and stores
		/// nothing.
		/// </summary>
		private void asm_act_calc(int actnum)
		{
			int pos = 0;
			int destKind = 0;
			int destParam = 0;
			int op = 0;
			int srcKind = 0;
			int srcParam = 0;
			int destValue = 0;
			int srcValue = 0;
			pos = this.aact[actnum].pc;
			pos++;
			destKind = this.seqbuf[pos];
			pos++;
			destParam = this.seqbuf[pos];
			pos++;
			op = this.seqbuf[pos];
			pos++;
			srcKind = this.seqbuf[pos];
			pos++;
			srcParam = this.seqbuf[pos];
			// Source params from 1073741824 up drop by 2^31 into negatives, so 2147483647 becomes
			// -1; this applies to every source kind, including field and workbuf indexes.
			if (srcParam > 1073741823)
			{
				srcParam = (int)((long)srcParam - 2147483648L);
			}
			switch (destKind)
			{
			case 12:
				destValue = this.asm_getactpal(actnum, destParam);
				break;
			case 13:
				destValue = this.xna_workbuf[destParam];
				break;
			case 15:
				destValue = this.asm_getactpal(this.xna_extra_actp, destParam);
				break;
			case 16:
				destValue = this.asm_getactpal(this.aact[actnum].parent, destParam);
				break;
			case 17:
				destValue = this.asm_getactpal(this.aact[actnum].child, destParam);
				break;
			}
			switch (srcKind)
			{
			case 11:
				srcValue = srcParam;
				break;
			case 12:
				srcValue = this.asm_getactpal(actnum, srcParam);
				break;
			case 13:
				srcValue = this.xna_workbuf[srcParam];
				break;
			case 15:
				srcValue = this.asm_getactpal(this.xna_extra_actp, srcParam);
				break;
			case 16:
				srcValue = this.asm_getactpal(this.aact[actnum].parent, srcParam);
				break;
			case 17:
				srcValue = this.asm_getactpal(this.aact[actnum].child, srcParam);
				break;
			}
			destValue = this.asm_calc_param1_sign_param2(destValue, op, srcValue);
			// pc advances before the store, so a calc that writes this actor's own field 0
			// replaces the new pc and acts as a jump to that word index.
			this.aact[actnum].pc += 6;
			switch (destKind)
			{
			case 12:
				this.asm_setactpal(actnum, destParam, destValue);
				break;
			case 13:
				this.xna_workbuf[destParam] = destValue;
				break;
			case 15:
				this.asm_setactpal(this.xna_extra_actp, destParam, destValue);
				break;
			case 16:
				this.asm_setactpal(this.aact[actnum].parent, destParam, destValue);
				break;
			case 17:
				this.asm_setactpal(this.aact[actnum].child, destParam, destValue);
				break;
			}
		}
		/// <summary>
		/// Op 3 adds, 4 and 6 assign param2, 9 ANDs, 18 subtracts, 19 multiplies, 20 and 21 shift
		/// left and right, and 22 divides; 5, 7, 8, 10 and unknown ops return param1 unchanged.
		/// Division truncates toward zero, so -7 / 2 gives -3.
		/// </summary>
		private int asm_calc_param1_sign_param2(int param1, int sign, int param2)
		{
			switch (sign)
			{
			case 3:
				param1 += param2;
				return param1;
			case 4:
				break;
			case 5:
				return param1;
			case 6:
				break;
			case 7:
				return param1;
			case 8:
				return param1;
			case 9:
				param1 &= param2;
				return param1;
			case 10:
				return param1;
			default:
				switch (sign)
				{
				case 18:
					param1 -= param2;
					return param1;
				case 19:
					param1 *= param2;
					return param1;
				case 20:
					// C# uses only the low five bits of an int shift count, so a shift by 33 acts
					// as a shift by 1.
					param1 <<= param2;
					return param1;
				case 21:
					param1 >>= param2;
					return param1;
				case 22:
					// Division by zero yields 0 instead of throwing.
					if (param2 == 0)
					{
						param1 = 0;
						return param1;
					}
					if (param1 != 0)
					{
						param1 /= param2;
						return param1;
					}
					return param1;
				}
				return param1;
			}
			param1 = param2;
			return param1;
		}
		private void asm_act_end(int actnum)
		{
			this.end(actnum);
		}
		/// <summary>
		/// Three words: opcode, group and byte-offset start; the new slot stays in xna_extra_actp
		/// for a following actlink or kind-15 operand.
		/// </summary>
		private void asm_act_make(int actnum)
		{
			int pos = this.aact[actnum].pc;
			pos++;
			int group_no = this.seqbuf[pos];
			pos++;
			int kind_no = this.seqbuf[pos];
			this.ac_make(group_no, kind_no);
			this.aact[actnum].pc += 3;
		}
		/// <summary>
		/// Four words: opcode, button mask, mode and byte-offset target. Mode 0 tests Cont, 1 Trg
		/// and 3 keyRep; any other mode never jumps, and with no match pc steps over all four
		/// words.
		/// </summary>
		private void asm_act_pad(int actnum)
		{
			int pos = 0;
			int mask = 0;
			int mode = 0;
			int jumpTarget = 0;
			int matched = 0;
			int pressed = 0;
			pos = this.aact[actnum].pc;
			pos++;
			mask = this.seqbuf[pos];
			pos++;
			mode = this.seqbuf[pos];
			pos++;
			jumpTarget = this.seqbuf[pos];
			matched = 0;
			if (mode == 0)
			{
				pressed = (this.Cont & mask);
				if (pressed != 0)
				{
					matched = 1;
				}
			}
			if (mode == 1)
			{
				pressed = (this.Trg & mask);
				if (pressed != 0)
				{
					matched = 1;
				}
			}
			if (mode == 3)
			{
				pressed = (this.keyRep & mask);
				if (pressed != 0)
				{
					matched = 1;
				}
			}
			if (matched == 1)
			{
				this.aact[actnum].pc = jumpTarget / 4;
				return;
			}
			this.aact[actnum].pc += 4;
		}
		/// <summary>
		/// Three words, opcode, flag and group, passed to act_pause; it never ends the caller, so
		/// the caller's pc is still in place for the step past three words.
		/// </summary>
		private void asm_act_pause(int actnum)
		{
			int pos = 0;
			int flg = 0;
			int pause_group = 0;
			pos = this.aact[actnum].pc;
			pos++;
			flg = this.seqbuf[pos];
			pos++;
			pause_group = this.seqbuf[pos];
			this.act_pause(actnum, pause_group, flg);
			pos = this.aact[actnum].pc;
			pos += 3;
			this.aact[actnum].pc = pos;
		}
		/// <summary>
		/// Two words: sets the animation script to the byte-offset target with no wait pending, and
		/// act_exe runs it the same frame once the main turn ends. A target of word 0 stores anime
		/// 0, which act_exe reads as no animation.
		/// </summary>
		private void asm_act_anmset(int actnum)
		{
			int pos = this.aact[actnum].pc;
			pos++;
			int target = this.seqbuf[pos];
			this.aact[actnum].anime = target / 4;
			this.aact[actnum].anmwait = 0;
			this.aact[actnum].pc += 2;
		}
		/// <summary>
		/// One word: makes the xna_extra_actp actor this actor's child and points its parent back
		/// here, so kinds 16 and 17 reach each other; after make it links the new actor, after a
		/// hit test the actor found.
		/// </summary>
		private void asm_act_actlink(int actnum)
		{
			this.aact[actnum].child = this.xna_extra_actp;
			this.aact[this.aact[actnum].child].parent = actnum;
			this.aact[actnum].pc++;
		}
		/// <summary>
		/// Two words: saves the word index after the operand in stack and jumps to the byte-offset
		/// target; stack holds one address, so a second gosub before a return replaces the first.
		/// </summary>
		private void asm_act_gosub(int actnum)
		{
			int pos = this.aact[actnum].pc;
			pos++;
			int pc = this.seqbuf[pos];
			pos = this.aact[actnum].pc;
			pos += 2;
			this.aact[actnum].stack = pos;
			this.aact[actnum].pc = pc / 4;
		}
	}
}
