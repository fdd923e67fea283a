/*
 * Turns each frame's keyboard and four-gamepad input into shared bit masks and stick angles, runs
 * the game logic on them, then renders the scene off-screen and stretches it onto the back buffer.
 * Update fills Joy, Cont, Trg and keyRep plus several xna_workbuf slots before it calls act_main
 * and game_main, so those routines read the current frame's input. Draw reads screen_plus and
 * screen_blt_mode from xna_workbuf and draws actors and game graphics into renderTargetGame. It
 * then scales that texture into a centered box on a black screen. The two passes share state only
 * through these fields and the xna_workbuf array.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace evsavia
{
    /// <summary>
    /// ゲームクラスの実体です
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Per-actor record whose 44 fields are all Int32. Because it is a struct, reading an ACT
        /// out of an array gives a copy, so a change takes effect only when it is written back to
        /// the element or made through the element itself.
        /// </summary>
        public struct ACT
        {
            public Int32 pc;        // プログラムカウンタ
            public Int32 kind;      // キャラ種類
            public Int32 group;     // 内部動作合わせ
            public Int32 pos_x;
            public Int32 pos_y;
            public Int32 pos_z;
            public Int32 sprite;
            public Int32 put_flag;
            public Int32 vel_x;
            public Int32 vel_y;
            public Int32 sts;
            public Int32 cnt;
            public Int32 hp;        // 体力
            public Int32 score;
            public Int32 tmp1;      // テンポラリー エネミーの横、ボスの自機残像など
            public Int32 tmp2;      // テンポラリー
            public Int32 tmp3;
            public Int32 tmp4;      // ユアテーブル用
            public Int32 hit_x;      // 伝家の宝刀 ヒットボックスＸ
            public Int32 hit_y;      // 伝家の宝刀 ヒットボックスＹ
            public Int32 wait;      // 汎用タイマー
            public Int32 anmwait;     // タスク用アニメ用
            public Int32 old_x;
            public Int32 old_y;
            public Int32 stack; // jsr用のスタックエリア
            //----------静の低移動部品用-----------
            public Int32 cen_x;  //右移動用の中心ｘ座標
            public Int32 cen_y;  //右移動用の中心ｙ座標
            public Int32 rad_x;  //円の半径
            public Int32 rad_y;  //円の半径
            public Int32 ang_x;      //現在の速さｘ
            public Int32 ang_y;      //最終的な速さｙ
            public Int32 anime;    //モーフィング時のやまじver
            public Int32 pal;      // パレット番号
            public Int32 toumei;
            public Int32 zoom_x;   // Ｘ拡大率
            public Int32 zoom_y;   // Ｙ拡大率
            public Int32 kaiten;  // 回転
            public Int32 anm_cnt;   // アニメカウンタ
            public Int32 parent;     // プログラム間通信用
            public Int32 child;      // プログラム間通信用
            public Int32 hentai;     // へんたいべんてー
            public Int32 spr2;          // 上面スプライト
            public Int32 spr3;          // 影スプライト
            public Int32 color;        //表示色（搭機用
        }


        /// <summary>
        /// How much the scene box in Draw grows: 0 gives the base box and 100 fills 1280x720. It is
        /// refreshed from xna_workbuf[71] only while screen_switch is 1 and otherwise keeps its
        /// last value.
        /// </summary>
        private Int32 screen_plus;

        /// <summary>
        /// Runs once per frame in a fixed order: input is latched first, then game logic, then
        /// sound. act_main and game_main depend on the masks built above being current.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // Escape sets end_flg further down, so the exit is requested on the following frame.
            // Exit() does not return early, so the rest of this Update still runs.
            if (end_flg == 1)
            {
                Exit();
            }
            // Slot 289 is cleared every frame and set only while the Guide overlay is visible, so
            // it reflects the current frame alone.
            xna_workbuf[289] = 0;
            if (Guide.IsVisible)
            {
                xna_workbuf[289] = 1;
            }

            // Slot 69 mirrors trial mode on every frame, so a change in trial state shows up on
            // the next Update.
            if (Guide.IsTrialMode)
            {
                xna_workbuf[69] = 1;
            }
            else
            {
                xna_workbuf[69] = 0;
            }

            // ゲームパッドの状態取得
            int KeyCode = 0;

            // Keyboard bits are Left 0x001, Up 0x002, Right 0x004, Down 0x008, Z 0x010, X 0x020, D
            // 0x040, C 0x080, Enter 0x100, Escape and Q 0x200, and R 0x2000. The gamepad code
            // below ORs into the same bit layout.
            KeyboardState KeyState = Keyboard.GetState();
            if (KeyState.IsKeyDown(Keys.Escape))
            {
                // Escape is the only input that also ends the game. Q sets the same 0x200 bit
                // without touching end_flg.
                end_flg = 1;
                KeyCode |= 0x200;
            }
            if (KeyState.IsKeyDown(Keys.Enter))
            {
                KeyCode |= 0x100;
            }
            if (KeyState.IsKeyDown(Keys.Q))
            {
                KeyCode |= 0x200; // q
            }
            if (KeyState.IsKeyDown(Keys.Z))
            {
                KeyCode |= 0x010; // z
            }
            if (KeyState.IsKeyDown(Keys.D))
            {
                KeyCode |= 0x040; // d
            }
            if (KeyState.IsKeyDown(Keys.C))
            {
                KeyCode |= 0x080; // c
            }
            if (KeyState.IsKeyDown(Keys.X))
            {
                KeyCode |= 0x020; // x
            }
            if (KeyState.IsKeyDown(Keys.R))
            {
                KeyCode |= 0x2000; // ｒ
            }
            if (KeyState.IsKeyDown(Keys.Left))
            {
                KeyCode |= 0x001; // ←
            }
            if (KeyState.IsKeyDown(Keys.Right))
            {
                KeyCode |= 0x004; // →
            }
            if (KeyState.IsKeyDown(Keys.Up))
            {
                KeyCode |= 0x002; // ↑
            }
            if (KeyState.IsKeyDown(Keys.Down))
            {
                KeyCode |= 0x008; // ↓
            }


            // D_Joy is rebuilt from zero each frame, so a released button drops its bit.
            D_Joy = 0;
            Analog_left_kakudo = 0;
            Analog_right_kakudo = 0;
            GamePadState GP_State1 = GamePad.GetState(PlayerIndex.One);
            GamePadState GP_State2 = GamePad.GetState(PlayerIndex.Two);
            GamePadState GP_State3 = GamePad.GetState(PlayerIndex.Three);
            GamePadState GP_State4 = GamePad.GetState(PlayerIndex.Four);
            // Slot 308 is only cleared here, when at least one of the four pads is connected. This
            // method never sets it.
            if (GP_State1.IsConnected || GP_State2.IsConnected || GP_State3.IsConnected || GP_State4.IsConnected)
            {
                xna_workbuf[308] = 0;
            }
            // Every button check ORs across all four pads, so any controller can drive the game,
            // and the trailing false has no effect. Back shares bit 0x200 with Escape and Q but
            // does not set end_flg.
            if (GP_State1.Buttons.Back == ButtonState.Pressed ||
                GP_State2.Buttons.Back == ButtonState.Pressed ||
                GP_State3.Buttons.Back == ButtonState.Pressed ||
                GP_State4.Buttons.Back == ButtonState.Pressed ||
                false
            )
            {
                D_Joy |= 0x200;
            }

            // Face buttons reuse the keyboard bits: A acts as Z (0x010), B as X (0x020), Y as C
            // (0x080), X as D (0x040) and Start as Enter (0x100).
            if (GP_State1.Buttons.A == ButtonState.Pressed ||
                GP_State2.Buttons.A == ButtonState.Pressed ||
                GP_State3.Buttons.A == ButtonState.Pressed ||
                GP_State4.Buttons.A == ButtonState.Pressed ||
                false
            )
            {
                D_Joy |= 0x010; // Z
            }
            if (GP_State1.Buttons.B == ButtonState.Pressed ||
                GP_State2.Buttons.B == ButtonState.Pressed ||
                GP_State3.Buttons.B == ButtonState.Pressed ||
                GP_State4.Buttons.B == ButtonState.Pressed ||
                false
            )
            {
                D_Joy |= 0x020; // X
            }


            if (GP_State1.Buttons.Start == ButtonState.Pressed ||
                GP_State2.Buttons.Start == ButtonState.Pressed ||
                GP_State3.Buttons.Start == ButtonState.Pressed ||
                GP_State4.Buttons.Start == ButtonState.Pressed ||
                false
            )
            {
                D_Joy |= 0x100; // エンター
            }


            if (GP_State1.Buttons.Y == ButtonState.Pressed ||
                GP_State2.Buttons.Y == ButtonState.Pressed ||
                GP_State3.Buttons.Y == ButtonState.Pressed ||
                GP_State4.Buttons.Y == ButtonState.Pressed ||
                false
            )
            {
                D_Joy |= 0x080; // C
            }
            if (GP_State1.Buttons.X == ButtonState.Pressed ||
                GP_State2.Buttons.X == ButtonState.Pressed ||
                GP_State3.Buttons.X == ButtonState.Pressed ||
                GP_State4.Buttons.X == ButtonState.Pressed ||
                false
            )
            {
                D_Joy |= 0x040; // D
            }
            // RightShoulder shares 0x2000 with the R key. LeftShoulder gets 0x400, which no
            // keyboard key sets.
            if (GP_State1.Buttons.RightShoulder == ButtonState.Pressed ||
                GP_State2.Buttons.RightShoulder == ButtonState.Pressed ||
                GP_State3.Buttons.RightShoulder == ButtonState.Pressed ||
                GP_State4.Buttons.RightShoulder == ButtonState.Pressed ||
                false
            )
            {
                D_Joy |= 0x2000; // r
            }
            if (GP_State1.Buttons.LeftShoulder == ButtonState.Pressed ||
                GP_State2.Buttons.LeftShoulder == ButtonState.Pressed ||
                GP_State3.Buttons.LeftShoulder == ButtonState.Pressed ||
                GP_State4.Buttons.LeftShoulder == ButtonState.Pressed ||
                false
            )
            {
                D_Joy |= 0x0400; // l
            }
            float analog_x = 0;
            float analog_y = 0;
            float analog_right_x = 0;
            float analog_right_y = 0;

            // The stick-active flags, 333 for the left stick and 334 for the right, are reset each
            // frame and set to 1 when any axis of that stick reads nonzero.
            xna_workbuf[333] = 0;
            xna_workbuf[334] = 0;

            if (GP_State1.Buttons.LeftStick == ButtonState.Pressed ||
                GP_State2.Buttons.LeftStick == ButtonState.Pressed ||
                GP_State3.Buttons.LeftStick == ButtonState.Pressed ||
                GP_State4.Buttons.LeftStick == ButtonState.Pressed ||
                false
            )
            {
                D_Joy |= 0x4000; // left stick
            }
            if (GP_State1.Buttons.RightStick == ButtonState.Pressed ||
                GP_State2.Buttons.RightStick == ButtonState.Pressed ||
                GP_State3.Buttons.RightStick == ButtonState.Pressed ||
                GP_State4.Buttons.RightStick == ButtonState.Pressed ||
                false
            )
            {
                D_Joy |= 0x8000; // right stick
            }

            // The first pad, checked from One to Four, with a nonzero X supplies analog_x. Y is
            // chosen the same way but separately, so with two sticks touched X and Y can come from
            // different pads.
            if (GP_State1.ThumbSticks.Left.X != 0) {
                xna_workbuf[333] = 1;
                analog_x = GP_State1.ThumbSticks.Left.X;
            }
            else if (GP_State2.ThumbSticks.Left.X != 0)
            {
                xna_workbuf[333] = 1;
                analog_x = GP_State2.ThumbSticks.Left.X;
            }
            else if (GP_State3.ThumbSticks.Left.X != 0)
            {
                xna_workbuf[333] = 1;
                analog_x = GP_State3.ThumbSticks.Left.X;
            }
            else if (GP_State4.ThumbSticks.Left.X != 0)
            {
                xna_workbuf[333] = 1;
                analog_x = GP_State4.ThumbSticks.Left.X;
            }
            

            if (GP_State1.ThumbSticks.Left.Y != 0) {
                xna_workbuf[333] = 1;
                analog_y = GP_State1.ThumbSticks.Left.Y;
            }
            else if (GP_State2.ThumbSticks.Left.Y != 0) {
                xna_workbuf[333] = 1;
                analog_y = GP_State2.ThumbSticks.Left.Y;
            }
            else if (GP_State3.ThumbSticks.Left.Y != 0) {
                xna_workbuf[333] = 1;
                analog_y = GP_State3.ThumbSticks.Left.Y;
            }
            else if (GP_State4.ThumbSticks.Left.Y != 0) {
                xna_workbuf[333] = 1;
                analog_y = GP_State4.ThumbSticks.Left.Y;
            }

            // Atan2 gives -180..180 degrees counterclockwise from right. Negative-y angles get 360
            // added, and the result is then subtracted from 360, turning it clockwise. Right (1,0)
            // gives 360, down (0,-1) gives 360-270=90, left (-1,0) gives 180 and up (0,1) gives
            // 270.
            if (xna_workbuf[333] == 1)
            {
                double at = Math.Atan2(analog_y, analog_x);
                Double at2 = at * 180.0 / Math.PI;
                int at3 = 0;
                if (analog_y < 0)
                {
                    // The (int) cast truncates toward zero, so an angle of -0.4 degrees becomes 0
                    // and yields 360 here, then 0 after the flip. The final range is 0..360
                    // inclusive.
                    at3 = 360 + (int)at2;
                }
                else
                {
                    at3 = (int)at2;
                }
                at3 = 360 - at3;
                // Slot 331 is written only while the left stick is active, so it keeps the last
                // angle after release. Check slot 333 before using it.
                xna_workbuf[331] = at3;
            }

            if (GP_State1.ThumbSticks.Right.X != 0) {
                xna_workbuf[334] = 1;
                analog_right_x = GP_State1.ThumbSticks.Right.X;
            }
            else if (GP_State2.ThumbSticks.Right.X != 0) {
                xna_workbuf[334] = 1;
                analog_right_x = GP_State2.ThumbSticks.Right.X;
            }
            else if (GP_State3.ThumbSticks.Right.X != 0) {
                xna_workbuf[334] = 1;
                analog_right_x = GP_State3.ThumbSticks.Right.X;
            }
            else if (GP_State4.ThumbSticks.Right.X != 0) {
                xna_workbuf[334] = 1;
                analog_right_x = GP_State4.ThumbSticks.Right.X;
            }
            
            if (GP_State1.ThumbSticks.Right.Y != 0) {
                xna_workbuf[334] = 1;
                analog_right_y = GP_State1.ThumbSticks.Right.Y;
            }
            else if (GP_State2.ThumbSticks.Right.Y != 0) {
                xna_workbuf[334] = 1;
                analog_right_y = GP_State2.ThumbSticks.Right.Y;
            }
            else if (GP_State3.ThumbSticks.Right.Y != 0) {
                xna_workbuf[334] = 1;
                analog_right_y = GP_State3.ThumbSticks.Right.Y;
            }
            else if (GP_State4.ThumbSticks.Right.Y != 0) {
                xna_workbuf[334] = 1;
                analog_right_y = GP_State4.ThumbSticks.Right.Y;
            }

            // Same conversion for the right stick into slot 332, which also keeps its last value
            // once the stick returns to center.
            if (xna_workbuf[334] == 1)
            {
                double at = Math.Atan2(analog_right_y, analog_right_x);
                Double at2 = at * 180.0 / Math.PI;
                int at3 = 0;
                if (analog_right_y < 0)
                {
                    at3 = 360 + (int)at2;
                }
                else
                {
                    at3 = (int)at2;
                }
                at3 = 360 - at3;
                xna_workbuf[332] = at3;
            }

            // Any nonzero trigger pressure counts as pressed, so even a slight pull sets 0x800 for
            // the left trigger or 0x1000 for the right.
            if (GP_State1.Triggers.Left != 0 ||
                GP_State2.Triggers.Left != 0 ||
                GP_State3.Triggers.Left != 0 ||
                GP_State4.Triggers.Left != 0 ||
                false
            )
            {
                D_Joy |= 0x800; // trigger_L
            }

            if (GP_State1.Triggers.Right != 0 ||
                GP_State2.Triggers.Right != 0 ||
                GP_State3.Triggers.Right != 0 ||
                GP_State4.Triggers.Right != 0 ||
                false
            )
            {
                D_Joy |= 0x1000; // trigger_R
            }

            // 方向キー
            if (GP_State1.DPad.Left == ButtonState.Pressed ||
                GP_State2.DPad.Left == ButtonState.Pressed ||
                GP_State3.DPad.Left == ButtonState.Pressed ||
                GP_State4.DPad.Left == ButtonState.Pressed ||
                false
            )
            {
                // The D-pad uses the same direction bits as the arrow keys, so game code cannot
                // tell which of the two was used.
                D_Joy |= 0x001; // ←
            }

            if (GP_State1.DPad.Right == ButtonState.Pressed ||
                GP_State2.DPad.Right == ButtonState.Pressed ||
                GP_State3.DPad.Right == ButtonState.Pressed ||
                GP_State4.DPad.Right == ButtonState.Pressed ||
                false
            )
            {
                D_Joy |= 0x004; // →
            }

            if (GP_State1.DPad.Up == ButtonState.Pressed ||
                GP_State2.DPad.Up == ButtonState.Pressed ||
                GP_State3.DPad.Up == ButtonState.Pressed ||
                GP_State4.DPad.Up == ButtonState.Pressed ||
                false
            )
            {
                D_Joy |= 0x002; // ↑
            }

            if (GP_State1.DPad.Down == ButtonState.Pressed ||
                GP_State2.DPad.Down == ButtonState.Pressed ||
                GP_State3.DPad.Down == ButtonState.Pressed ||
                GP_State4.DPad.Down == ButtonState.Pressed ||
                false
            )
            {
                D_Joy |= 0x008; // ↓
            }

            // These are saved after all of this frame's reads, so during the next Update they hold
            // the previous frame's pad states.
            prevGPState1 = GP_State1;
            prevGPState2 = GP_State2;
            prevGPState3 = GP_State3;
            prevGPState4 = GP_State4;

            // Keyboard and pad bits merge, so a bit set by either source reads as pressed.
            Joy = D_Joy | KeyCode;
            Cont = Joy;
            // Trg keeps only bits that are down now but were up last frame. With Back_key 0x011
            // and Joy 0x013, the XOR gives 0x002 and the AND with Joy keeps 0x002.
            Trg = Joy ^ Back_key;
            Trg &= Joy;
            // Auto-repeat: when nothing is held, or the held set differs from last frame, keyRep
            // fires at once with Cont and the counter restarts.
            if (Cont == 0 || Cont != Back_key)
            {
                keyRepWk = 0;
                keyRep = Cont;
            }
            else
            {
                // While the same set stays held, keyRep is 0 for frames 1 to 16. On frame 17 the
                // counter passes 16 and is pulled back to 16, so from then on keyRep equals Cont
                // every frame.
                keyRepWk++;
                if (keyRepWk > 16)
                {
                    keyRepWk -= 1;
                    keyRep = Cont;
                }
                else
                {
                    keyRep = 0;
                }
            }
            // Back_key is updated only after Trg and the repeat test, since both compare against
            // last frame's value.
            Back_key = Joy;
            // Ensures keyRep always includes this frame's fresh presses.
            keyRep |= Trg;

            // act_main runs before game_main, and both read the input latched above.
            act_main();
            // meirei2 10000 asks for every actor to restart from the root actor at word 0.
            if (act_shokika_flag == 1)
            {
                // The flag is cleared before act_shokika runs, so if act_shokika sets it again the
                // request carries over to the next frame instead of being lost.
                act_shokika_flag = 0;
                act_shokika();
            }
            game_main();
            // se_play_go runs after every logic call of this frame, and se_clear follows it as the
            // last step before base.Update.
            se_play_go();
            se_clear();

            base.Update(gameTime);
        }

        /// <summary>
        /// セーフティエリアを求めます
        /// ゲーム画面が実際のディスプレイ（もしくはTV）の中で表示されているどの位置にあるかを割合で出します
        /// </summary>
        /// <param name="percent">セーフティエリアが画面何割あるか</param>
        /// <returns>セーフティエリア</returns>
        private Rectangle GetTitleSafeArea(float percent)
        {
            Rectangle retArea;
            //GraphicsDevice の Viewport プロパティを使用すると、
            //レンダリングに使用されている Viewport の詳細を
            //調べることができます。ビューポートで設定される以下の
            //値が使用できます。
            //
            //画面の左上隅の座標
            //Viewport.X
            //Viewport.Y
            //
            //画面サイズ
            //Viewport.Width
            //viewport.Height
            //
            //画面の 3D 深度バッファリングに使用されるしきい値
            //Viewport.MinDepth
            //Viewport.MaxDepth
            Viewport vport = graphics.GraphicsDevice.Viewport;
            // Builds the rectangle from the viewport's own position and size, so it covers the
            // whole current viewport.
            retArea = new Rectangle(
                vport.X,
                vport.Y,
                vport.Width,
                vport.Height
                );
            return retArea;
        }

        private void stage_cg_read(Int32 stage_num)
        {
        }

        // 画面中央から回る星
        private static Vector2 MoveInCircle(GameTime gameTime, float speed)
        {
            // Determine the amount of time that has elapsed, in radians.
            double time = gameTime.TotalGameTime.TotalSeconds * speed;

            // Calculate the position.
            float x = (float)Math.Cos(time);
            // time*speed is used as radians. A speed of π makes a full turn every two seconds, and
            // at angle π/2 the result is (0,1), which is below center on a y-down screen.
            float y = (float)Math.Sin(time);

            // Return the position, converted from a unit vector to a circle.
            return new Vector2(x, y);
        }

        /// <summary>
        /// 位置を円回転で動かす。
        /// </summary>
        /// <param name="gameTime">GameTime.</param>
        private Vector2 MoveInCircle(GameTime gameTime, Texture2D texture, float speed)
        {
            Viewport viewport = this.graphics.GraphicsDevice.Viewport;



            // Offset position (0, 0) to spprite image center.
            float spriteCenterOffsetX = (viewport.Width - texture.Width) / 2;
            // The subtraction and division happen in integers before the float conversion. A
            // 1280-wide viewport and a 33-wide texture give (1280-33)/2 = 623, not 623.5. The
            // circle of radius 128 is traced around this centered top-left position.
            float spriteCenterOffsetY = (viewport.Height - texture.Height) / 2;

            // Calculate position on circle.
            return MoveInCircle(gameTime, speed) * 128f + new Vector2(spriteCenterOffsetX, spriteCenterOffsetY);
        }

        /// <summary>
        /// ゲームが動いてない時でも定期的にコールされるので
        /// そこに画面初期化処理をいれます
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Draw(GameTime gameTime)
        {
            // While screen_switch is not 1, screen_plus stays frozen at its last value.
            if (screen_switch == 1)
            {
                screen_plus = xna_workbuf[71];
            }
            // Copied before rendering starts, so the whole frame draws with one mode value.
            screen_blt_mode = xna_workbuf[276];
            // This call ends by setting the render target back to null, so the Clear on the next
            // line wipes the back buffer and not renderTargetGame. That leaves black borders
            // around the box.
            renderToRenderTargetGame(gameTime);
            graphics.GraphicsDevice.Clear(Color.Black);

            // SpriteScale, passed as the transform matrix, maps the 1280x720 layout coordinates
            // onto the window.
            spBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, null, SpriteScale);
            // The scene is stretched into a 16:9 box laid out on a 1280x720 screen, and SpriteScale
            // fits that layout to the window's width. 6.4 and 3.6 keep the aspect ratio. With
            // screen_plus 0 the box is 1024x576 at (128,72). With 10 it is 1048x586 at (116,67).
            // With 100 it fills the full 1280x720, and larger values overflow the screen edges.
            int blur_x = (int)(screen_plus * (6.4f * 2) / 10);
            int blur_y = (int)(screen_plus * (3.6f * 2) / 10);
            // The box is centered, with margins of 128-blur_x and 72-blur_y on each side. Once
            // screen_plus passes 100 those margins go negative and the scene spills past the
            // screen edges.
            spBatch.Draw(renderTargetGame, new Rectangle(128 - blur_x, 72 - blur_y, 1280 - (128 - blur_x) * 2, 720 - (72 - blur_y) * 2), Color.White);
            spBatch.End();

            base.Draw(gameTime);
        }
        /// <summary>
        /// Clears renderTarget to black, draws act_blt pass 1 into it, then restores the back
        /// buffer so renderTarget can be sampled as a texture.
        /// </summary>
        void renderToRenderTarget(GameTime gameTime)
        {
            graphics.GraphicsDevice.SetRenderTarget(renderTarget);

            //スプライトの描画
            {
                GraphicsDevice.Clear(Color.Black);

                spBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                act_blt(1, gameTime);
                spBatch.End();
            }

            graphics.GraphicsDevice.SetRenderTarget(null);

        }

        /// <summary>
        /// Draws act_blt pass 2 and then game_draw into renderTargetGame within one Immediate
        /// batch, so game_draw's sprites land on top of the actors. Unlike renderToRenderTarget, it
        /// does not clear the target first.
        /// </summary>
        void renderToRenderTargetGame(GameTime gameTime)
        {
            graphics.GraphicsDevice.SetRenderTarget(renderTargetGame);

            spBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            act_blt(2, gameTime);
            game_draw();
            spBatch.End();

            // Restoring null ends drawing to renderTargetGame, so Draw can then use it as a
            // texture.
            graphics.GraphicsDevice.SetRenderTarget(null);
        }
    }
}
