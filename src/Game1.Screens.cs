/*
 * Draws the title screen and supplies the sprite, text, number and direction helpers that the
 * screens use, on top of XNA's SpriteBatch. game_init resets shared state and selects mode 2. Each
 * frame, game_main runs the current mode's init once when game_mode changes and then that mode's
 * main; game_draw calls the matching draw. The drawing helpers read layout tables (spr_dat,
 * spr_font16x16, spr_font64x64) to find source rectangles in texture[]. target_lock and set_dir
 * return angles and vectors through fixed slots of workbuf as well as, for target_lock, a return
 * value.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace evsavia
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
		/// <summary>
		/// Texture slots indexed by plane number from spr_dat; slot 1 holds the font sheet used by
		/// every text and digit helper.
		/// </summary>
		Texture2D[] texture=new Texture2D[25];		//ｔｅｘ用
		/// <summary>
		/// Per-degree lookup tables read by set_dir with an index folded to 0..90.
		/// </summary>
		int[]	circle_x=new int[360];
		int[]	circle_y=new int[360];
		/// <summary>
		/// Angle lookup indexed by absolute cell differences; target_lock only reaches indices
		/// 0..99 on each axis.
		/// </summary>
		int[,]	table2048x2048=new int[256,256];
		int[]	spr_font16x16;
		/// <summary>
		/// Eight ints per sprite: plane, source x, y, width, height, hotspot x, hotspot y; the
		/// eighth is not read here.
		/// </summary>
		int[]	spr_dat;
		/// <summary>
		/// Shared scratch array; target_lock writes slot 17 and set_dir writes slots 20 and 21.
		/// </summary>
		int[]	workbuf=new int[1400];
		int	game_mode;
		/// <summary>
		/// Compared against game_mode each frame so a mode's init runs exactly once per change.
		/// </summary>
		int	old_game_mode;
		int[]	spr_font64x64;
		//-----------------------------------------------------
		void GraphicsDevice_DeviceReset(object sender, EventArgs e)
		{
			// The scale is relative to a 1280-wide layout and applied to both axes, so a 1920-wide
			// viewport gives 1.5 and keeps the aspect.
			float w = graphics.GraphicsDevice.Viewport.Width / 1280.0f;
			SpriteScale = Matrix.CreateScale(w, w, 1.0f);
		}
		//-----------------------------------------------------
		//-----------------------------------------------------
		//拡大表示を可能にした
		//-----------------------------------------------------
		void scalechange(int l_scale_x,int l_scale_y)
		{
			graphics.PreferredBackBufferWidth = l_scale_x;
			graphics.PreferredBackBufferHeight = l_scale_y ;
			// The preferred sizes take effect only when ApplyChanges is called.
			graphics.ApplyChanges();
		}
		//-----------------------------------------------------
		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize()
		{
			// With a variable time step, Update runs once per frame rather than at a fixed rate.
			this.IsFixedTimeStep = false;
			this.Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));

			base.Initialize();
		}
		//-----------------------------------------------------
		/// <summary>
		/// LoadContent will be called once per game and is the place to load
		/// all of your content.
		/// </summary>
		protected override void LoadContent()
		{
			// Create a new SpriteBatch, which can be used to draw textures.
		   titleSafeArea = GetTitleSafeArea(0.8f);
			spBatch = new SpriteBatch(GraphicsDevice);
			// Both render targets use the fixed 1280x720 layout that DeviceReset scales from.
			renderTarget = new RenderTarget2D(GraphicsDevice, 1280, 720);
			renderTargetGame = new RenderTarget2D(GraphicsDevice, 1280, 720);
			// Loaded before the other assets because every text and number helper draws from slot
			// 1.
			texture[1]=Content.Load<Texture2D>("png_font");
			act_shokiyomikomi(2);

			se_m_se1 = Content.Load<SoundEffect>("se_1");
			se_m_se2 = Content.Load<SoundEffect>("se_2");
			se_m_se3 = Content.Load<SoundEffect>("se_3");
			se_m_se4 = Content.Load<SoundEffect>("se_4");
			se_m_se5 = Content.Load<SoundEffect>("se_5");
			se_m_se6 = Content.Load<SoundEffect>("se_6");
			se_m_se7 = Content.Load<SoundEffect>("se_7");
			se_m_se8 = Content.Load<SoundEffect>("se_8");
			se_m_se9 = Content.Load<SoundEffect>("se_9");
			se_m_sea = Content.Load<SoundEffect>("se_a");
			se_m_seb = Content.Load<SoundEffect>("se_b");
			se_m_sec = Content.Load<SoundEffect>("se_c");
			se_m_sed = Content.Load<SoundEffect>("se_d");
			se_m_see = Content.Load<SoundEffect>("se_e");
			se_m_sef = Content.Load<SoundEffect>("se_f");
			se_m_seg = Content.Load<SoundEffect>("se_g");
			se_m_seh = Content.Load<SoundEffect>("se_h");
			se_m_se_new1 = Content.Load<SoundEffect>("se_calling_whistle");
			se_m_se_new2 = Content.Load<SoundEffect>("se_destruction1");
			se_m_se_new3 = Content.Load<SoundEffect>("se_explosion1");
			se_m_se_new4 = Content.Load<SoundEffect>("se_handy_lasergun");
			se_m_se_new5 = Content.Load<SoundEffect>("se_stabbing");
			se_r_01 = Content.Load<SoundEffect>("r_handy_lasergun");
			se_r_02 = Content.Load<SoundEffect>("r_explosion2");
			se_r_03 = Content.Load<SoundEffect>("r_powerup10");
			se_r_04 = Content.Load<SoundEffect>("r_punch2a");
			se_r_05 = Content.Load<SoundEffect>("r_powerup05");
			se_r_06 = Content.Load<SoundEffect>("r_voice_of_light");
			se_r_07 = Content.Load<SoundEffect>("r_laser_beam");
			// Runs after all sound effects are loaded.
			se_clear();
		}
		//-----------------------------------------------------
		/// <summary>
		/// UnloadContent will be called once per game and is the place to unload
		/// all content.
		/// </summary>
		protected override void UnloadContent()
		{
		}

		//-----------------------------------------------------
		//
		//-----------------------------------------------------
		void game_init()
		{
			// Clears only the first 1024 of the 1400 slots.
			for(int w = 0;w < 1024;w++)
				workbuf[w]=0;
			now_act_count = 0;
			max_act_count = 0;
			next_flag = 0;
			Cont=0;
			Trg=0;
			Back_key=0;
			// old_game_mode still differs from 2 after a first start, so the next game_main call
			// runs title_init before title_main.
			game_mode=2;
			end_flg=0;
		}

		//--------------------------------------------------------
		//
		//--------------------------------------------------------
		void game_main()
		{
			int	w;

			// Init for a new mode runs in the same frame, before that mode's main.
			if(game_mode != old_game_mode)
			{
				old_game_mode=	game_mode;
				w=	game_mode;
				switch(w)
				{
				case	2:
					title_init();
					break;
				}
			}
			w=	game_mode;
			switch(w)
			{
			case	2:
				title_main();
				break;
			}
		}

		//--------------------------------------------------------
		//
		//--------------------------------------------------------
		void game_draw()
		{
			int	w;
			w=	game_mode;
			switch(w)
			{
			case	2:
				title_draw();
				break;
			}
		}
		//--------------------------------------------------------
		//
		//--------------------------------------------------------
		void spr_put(int spr_num,int x,int y)
		{
			// Each sprite record is eight ints wide, so sprite 3 starts at index 24.
			int	Ptr=spr_num*8;//スプライトの座標データポインタ
			int	SP_P;//コピー先 プレーン
			int	SP_X,SP_Y;//ｘｙ
			int	SP_XS,SP_YS;//サイズ
			int	SP_XH,SP_YH;//中心が何処か
			SP_P	=	spr_dat[Ptr++];
			SP_X	=	spr_dat[Ptr++];
			SP_Y	=	spr_dat[Ptr++];
			SP_XS	=	spr_dat[Ptr++];
			SP_YS	=	spr_dat[Ptr++];
			SP_XH	=	spr_dat[Ptr++];
			SP_YH	=	spr_dat[Ptr];
			Rectangle rect=new Rectangle(SP_X,SP_Y,SP_XS,SP_YS);
			// Subtracting the hotspot makes (x, y) the sprite's anchor point; with hotspot (8, 8),
			// a call at (100, 100) draws the top-left corner at (92, 92).
			x-=SP_XH;
			y-=SP_YH;
			Vector2 pos = new Vector2(x, y);
			spBatch.Draw(texture[SP_P], pos, rect, Color.White);
		}
		void spr_put_rs(int spr_num,int x,int y, int rot, float scale)
		{
			int	Ptr=spr_num*8;//スプライトの座標データポインタ
			int	SP_P;//コピー先 プレーン
			int	SP_X,SP_Y;//ｘｙ
			int	SP_XS,SP_YS;//サイズ
			int	SP_XH,SP_YH;//中心が何処か

			SP_P	=	spr_dat[Ptr++];
			SP_X	=	spr_dat[Ptr++];
			SP_Y	=	spr_dat[Ptr++];
			SP_XS	=	spr_dat[Ptr++];
			SP_YS	=	spr_dat[Ptr++];
			SP_XH	=	spr_dat[Ptr++];
			SP_YH	=	spr_dat[Ptr];
			Rectangle rect=new Rectangle(SP_X,SP_Y,SP_XS,SP_YS);
			float rotation;
			Vector2 pos = new Vector2(x, y);
			// Rotation turns around the hotspot, and pos is not shifted, so (x, y) is the anchor
			// here as well.
			Vector2 origin = new Vector2(SP_XH, SP_YH);
			SpriteEffects effects = SpriteEffects.None;
			scale=1.0f;
			// Callers pass degrees; SpriteBatch expects radians.
			rotation = MathHelper.ToRadians(rot);
			spBatch.Draw(texture[SP_P], pos, rect, Color.White,rotation, origin, scale, effects, 0f);
		}
		void spr_moji_put(String str_str,int x,int y,int mojisuu)
		{
			int siz,puti;
			siz = str_str.Length;
			// A count larger than the string, such as the 255 used by the title, prints the whole
			// string.
			if(mojisuu > siz)mojisuu = siz;
			for(puti=	0;puti	<	mojisuu	;puti++)
			{
				int i;
				// Characters map to font cells by code minus 32; 'A' (65) becomes 33 and reads its
				// source corner from spr_font16x16[66] and [67].
				i = str_str[puti] -32;
				// Cell 0 (space) and codes outside 33..93 draw nothing but still advance x by 16.
				if(i >= 1 && i < 62)
				{
					Rectangle rect=new Rectangle(spr_font16x16[i*2],spr_font16x16[i*2+1],16,16);
					Vector2 pos = new Vector2(x, y);
					spBatch.Draw(texture[1], pos, rect, Color.White);
				}
				x	=	x	+ 16; 
			}
		}
		void spr_suuji_put(int suuji,int x,int y)
		{
			int		disit,work;
			// The sign is dropped, so -42 is drawn as 42.
			if(suuji < 0)
			{
				suuji	=	-suuji;
			}
			// Digits are drawn right to left from x, so 305 puts 5 at x, 0 at x-16 and 3 at x-32,
			// with the number right-aligned on x.
			if(suuji > 9)
			{
				do
				{
					disit	=	suuji	%	10;			//スプライトのテーブル表示
					work	=	disit;//スプライトのテーブル表示
							// Digit d is taken from a 16x32 cell at (16+d*16, 16) on the font
							// sheet.
							Rectangle rect=new Rectangle(16+work*16,16,16,32);
							Vector2 pos = new Vector2(x, y);
					spBatch.Draw(texture[1], pos, rect, Color.White);
					x=	x	-16;
					suuji	=	suuji	/	10;		//次のケタへ  
					}while(suuji != 0);
			}
			else
			{
				work	=	suuji;//スプライトのテーブル表示
						Rectangle rect=new Rectangle(16+work*16,16,16,32);
						Vector2 pos = new Vector2(x, y);
				spBatch.Draw(texture[1], pos, rect, Color.White);
				}
			}
			void spr_suuji_put64x64(int suuji,int x,int y)
			{
				int		disit,work;
				if(suuji < 0)
				{
					suuji	=	-suuji;
				}
				if(suuji > 9)
				{
					do
					{
						disit	=	suuji	%	10;			//スプライトのテーブル表示
						work	=	disit;//スプライトのテーブル表示
								// The 64x64 digit cells come from spr_font64x64 pairs, and each
								// digit steps 64 pixels left.
								Rectangle rect=new Rectangle(spr_font64x64[work*2],spr_font64x64[work*2+1],64,64);
						Vector2 pos = new Vector2(x, y);
						spBatch.Draw(texture[1], pos, rect, Color.White);
						x=	x	-64;
						suuji	=	suuji	/	10;		//次のケタへ  
						}while(suuji != 0);
				}
				else
				{
					work	=	suuji;//スプライトのテーブル表示
					Rectangle rect=new Rectangle(spr_font64x64[work*2],spr_font64x64[work*2+1],64,64);
					Vector2 pos = new Vector2(x, y);
					spBatch.Draw(texture[1], pos, rect, Color.White);
				}
			}
			void spr_suuji_put_scale(int suuji,int x,int y,int sc)
			{
				int		disit,work;
				if(suuji < 0)
				{
					suuji	=	-suuji;
				}
				if(suuji > 9)
				{
					do
					{
						disit	=	suuji	%	10;			//スプライトのテーブル表示
						work	=	disit;//スプライトのテーブル表示
								x=	x	-16;
						suuji	=	suuji	/	10;		//次のケタへ  
						}while(suuji != 0);
				}
				else
				{
					work	=	suuji;//スプライトのテーブル表示
					Rectangle rect=new Rectangle(16+work*16,16,16,32);
					// Drawing at the cell centre with a matching origin makes the digit scale
					// around its centre instead of its corner.
					Vector2 pos = new Vector2(x+8,y+16);
					Vector2 origin = new Vector2(8.0f,16.0f);
					float		scale;
					if(sc != 0)
					{
						// sc is a percentage: 150 gives 1.5, and 0 falls back to full size.
						scale = (float)sc / 100;
					}
					else
					{
						scale = 1;
					}
					spBatch.Draw(texture[1], pos, rect, Color.White,0f, origin, scale, SpriteEffects.None, 0f);
				}
			}

			void spr_suuji_put8x16(int suuji,int x,int y,int col)
			{
				int		disit,work;
				if(suuji < 0)
				{
					suuji	=	-suuji;
				}
				if(suuji > 9)
				{
					do
					{
						disit	=	suuji	%	10;			//スプライトのテーブル表示
						work	=	disit;//スプライトのテーブル表示
								// col picks a 32-pixel-high row of digits starting at y 192, so
								// col 2 reads from y 256.
								Rectangle rect=new Rectangle(work*16,192+col*32,16,32);
								Vector2 pos = new Vector2(x, y);
						spBatch.Draw(texture[1], pos, rect, Color.White);
						x=	x	-16;
						suuji	=	suuji	/	10;		//次のケタへ  
						}while(suuji != 0);
				}
				else
				{
					work	=	suuji;//スプライトのテーブル表示
					Rectangle rect=new Rectangle(work*16,192+col*32,16,32);
					Vector2 pos = new Vector2(x, y);
					spBatch.Draw(texture[1], pos, rect, Color.White);
				}
			}


			int		target_lock(int x1,int y1,int x2,int y2)
			{
				int		work,x,y,x3,y3,x4,y4;
				int		sounm_x,sounm_y;
				// Both points are turned into pixels by subtracting a fixed offset and shifting
				// right 16 bits, then clamped to 0..799.
				x	=	x2-268435456;
				x	=	x>>16;
				y	=	y2-268435456;
				y	=	y>>16;
				sounm_x = x;
				sounm_y = y;
				if(x	<	0)
				{
					sounm_x = 0;
				}
				if(x > 799)
				{
					sounm_x = 799;
				}

				if(y	<	0)
				{
					sounm_y = 0;
				}
				if(y > 799)
				{
					sounm_y = 799;
				}
				// Shifting by 3 turns pixels into 8-pixel cells, 0..99, so the table lookup stays
				// in range.
				x3	=	sounm_x >>3;
				y3	=	sounm_y >>3;
				x	=	x1-268435456;
				x	=	x>>16;
				y	=	y1-268435456;
				y	=	y>>16;
				sounm_x = x;
				sounm_y = y;
				if(x	<	0)
				{
					sounm_x = 0;
				}
				if(x > 799)
				{
					sounm_x = 799;
				}

				if(y	<	0)
				{
					sounm_y = 0;
				}
				if(y > 799)
				{
					sounm_y = 799;
				}

				x4	=	sounm_x >>3;
				y4	=	sounm_y >>3;
				int	x1flg,y1flg;
				x1flg	=	1;
				y1flg	=	1;
				// The table holds a first-quadrant angle for absolute deltas; the flags record the
				// signs for the quadrant fix below.
				x	=	x3-x4;
				if(x	<	0)
				{
					x	=	-x;
					x1flg	=	-1;
				}
				y	=	y3-y4;
				if(y	<	0)
				{
					y	=	-y;
					y1flg	=	-1;
				}

				work	=	table2048x2048[x,y];
				// The table angle is mirrored by the signs of x and y: (+,-) gives 360-a, (-,+)
				// gives 180-a, (-,-) gives 180+a. For a = 30 and both deltas negative the result
				// is 210.
				if(x1flg	==	1)
				{
					if(y1flg != 1)	
					{
						work	=	360	-	work;
					}
				}
				else
				{
					if(y1flg == 1)	
					{
						work	=	180	-	work;
					}
					else
					{
						work	=	180	+	work;
					}
				}
				// The angle is also left in workbuf[17] for code that reads it from there.
				workbuf[17]	=	work;
						return(	work	);
			}

			/// <summary>
			/// Only one wrap of 360 is applied each way, so dir must lie in -360..719; set_dir(-30)
			/// uses 330, while a value outside that range can index circle_x out of its 360 entries.
			/// </summary>
			void set_dir(int dir)//180度以上減算、180度以上加算後に呼んでください
			//330以上加算の後,10度以下減算の後に呼んでください
			{
				int		x;
				int		y;
				int		x1flg;
				int		y1flg;
				int		work_x,work_y;
				work_x = 0;
				work_y = 0;
				x1flg	=	0;
				y1flg	=	0;
				if(dir	<	0)
				{
					dir	=	dir+360;
				}
				if(dir	> 359)
				{
					dir	=	dir-360;
				}

				// Each quadrant folds dir to an offset of 0..90 from the x axis; exactly 90 and
				// 270 fall into the 180-dir and 360-dir branches, giving 90.
				if(dir	<	270)
				{
					if(dir	<	90)
					{
						work_x = dir;
						x1flg	=	1;
						work_y = dir;
						y1flg	=	1;
					}
					else
					{
						if(dir	<	180)
						{
							work_x = 180-dir;
							x1flg	=	-1;
							work_y = 180-dir;
							y1flg	=	1;
						}
						else
						{
							work_x = dir-180;
							x1flg	=	-1;
							work_y = dir-180;
							y1flg	=	-1;
						}
					}
				}
				else
				{
					work_x = 360-dir;
					x1flg	=	1;
					work_y = 360-dir;
					y1flg	=	-1;
				}
				x = circle_x[work_x];
				y = circle_y[work_y];
				// Results are passed back only through workbuf[20] and [21], so callers read them
				// after the call.
				workbuf[20]	=	x	*	x1flg;
				workbuf[21]	=	y	*	y1flg;
				return;
			}
			void laser_put(int buf,int pos_x,int pos_y,int px,int py,int sx,int sy)
			{
				// The source rectangle is passed in raw, with no spr_dat lookup or hotspot offset.
				Rectangle rect=new Rectangle(px,py,sx,sy);
				Vector2 pos = new Vector2(pos_x, pos_y);
				spBatch.Draw(texture[buf], pos, rect, Color.White);
			}

		//--------------------------------------------------------
		//　モード
		//--------------------------------------------------------
		void title_init()
		{
			title_cursol = 0;
		}
		//--------------------------------------------------------
		void title_main()
		{
			// If both bits are set in one frame, the 0x08 check runs last and leaves the cursor at
			// 1.
			if( (Trg&0x02) != 0 )title_cursol=0;
			if( (Trg&0x08) != 0 )title_cursol=1;
			// The high score is the most that work slot 10, the score, has held since the start.
			if( xna_workbuf[10] > hiscore )hiscore=xna_workbuf[10];
		}
		//--------------------------------------------------------
		void title_draw()
		{

			spr_moji_put("BLASTER WING",200,200,255);
			spr_moji_put("START",200,400,255);
			spr_moji_put("EXIT",200,416,255);
			spr_moji_put("HIGH SCORE",200,0,255);
			// The right-most digit sits at x 200 and the number grows to the left.
			spr_suuji_put(hiscore,200,16);
		}

    }
}
