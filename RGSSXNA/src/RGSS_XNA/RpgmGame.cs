/*
 * Hosts the RGSS-style engine inside an XNA/MonoGame Game loop on Android. Initialize loads caches
 * and sound, then starts a background task that sizes the back buffer from the display,
 * initialises Graphics and Input, and finally raises do_update. From then on, each Update with
 * do_update set either runs the first-frame setup or resumes the game fiber that runs
 * SceneManager.run, and each Draw raises do_update again. Deactivation pauses stepping. If the app
 * deactivates after the first frame, a timed wake-up reapplies graphics settings and calls
 * SceneManager.resume before stepping continues.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System.Threading.Tasks;
using Microsoft.Xna.Framework.Content;
using GenericsPlus;
using System.Threading;

namespace RGSS_XNA
{
    public class RpgmGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Shared with Graphics.init, and applied again by the start-up task and by WakeUp when the
        /// app returns from the background.
        /// </summary>
        internal GraphicsDeviceManager graphics;
        internal SpriteBatch spriteBatch;
        
        /// <summary>
        /// Separate content manager handed to Sound.init, while the base Content goes to
        /// Cache.init; both are rooted at "Content".
        /// </summary>
        internal Android_ContentManager ContentAudio;
        /// <summary>
        /// Set on deactivation only after the first frame has run. While it is true, Update runs
        /// WakeUp instead of the game and Draw skips Graphics.Draw.
        /// </summary>
        private bool Resuming;

        public RpgmGame() : base()
        {
            Vocab.setLanguage(Language.International);

            graphics = new GraphicsDeviceManager(this);
            graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
            Android_ContentManager.expansionPackVersion = 4;
                        ContentAudio = new Android_ContentManager(Services);

            Content.RootDirectory = "Content";
            ContentAudio.RootDirectory = "Content";
        }
        // called when game goes to the background
        protected override void OnDeactivated(object sender, EventArgs args)
        {
            paused = true;
            Resuming = !first_frame; // before the first frame there is nothing yet to resume
            base.OnDeactivated(sender, args);
        }


        protected override void OnActivated(object sender, EventArgs args)
        {
            paused = false;
            base.OnActivated(sender, args);
        }

        /// <summary>
        /// Gate for one game step: the start-up task raises it, Update consumes it, and after the
        /// first frame each Draw raises it again.
        /// </summary>
        bool do_update;

        /// <summary>
        /// Fiber that runs SceneManager.run; Update resumes it once per allowed step for as long as
        /// a scene exists.
        /// </summary>
        Fiber game_thread;

        protected override void Initialize()
        {
            base.Initialize();
            // With a variable time step, the base class does not call Update several times in a
            // row to catch up with a fixed rate.
            IsFixedTimeStep = false;

            Cache.init(Content);
            CommandList.Setup();
            // The Window system bitmap is loaded and its pixel data read during Initialize, before
            // any scene exists.
            Bitmap bmp_load_first = Cache.system("Window");
            bmp_load_first.get_pixel_data();
            Sound.init(ContentAudio);

            // For Android
                graphics.IsFullScreen = true;

            // Returns at once, because the rest of start-up runs on a task; Update does nothing
            // until that task sets do_update.
            AndroidStartUp();
        }

        void StartUp()
        {
            // Fixed 960x640 back buffer, applied synchronously, unlike the task-based start-ups
            // below.
            graphics.PreferredBackBufferWidth = 960;
            graphics.PreferredBackBufferHeight = 640;
            graphics.ApplyChanges();

            YEA.CORE.SetupByScreenSize(
                graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);

            Graphics.init(GraphicsDevice, graphics);
            Graphics.finalize_init(
                graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);
            Input.LoadContent();
            do_update = true;
        }

        void IOSStartUp()
        {
            // Sleeps 500 ms on a task, then initialises Graphics with YEA.CORE's RESIZE size
            // rather than the back buffer size.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(500);
                Graphics.init(GraphicsDevice, graphics);

                YEA.CORE.SetupByScreenSize(
                    graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);

                Graphics.finalize_init(YEA.CORE.RESIZE_WIDTH, YEA.CORE.RESIZE_HEIGHT);
                Input.LoadContent();
                do_update = true;
            });
        }

        void AndroidStartUp()
        {
            Task.Factory.StartNew(() =>
            {
                // The back buffer takes the full display size in pixels, and YEA.CORE is set up
                // from that size before its RESIZE_WIDTH and RESIZE_HEIGHT are read below.
                graphics.PreferredBackBufferWidth =
                    ((Android.Views.View)Window).Context.Resources.DisplayMetrics.WidthPixels;

                graphics.PreferredBackBufferHeight =
                    ((Android.Views.View)Window).Context.Resources.DisplayMetrics.HeightPixels;

                YEA.CORE.SetupByScreenSize(
                    graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);

                // The device is reset on the UI thread, where OpenGL has its context.
                Threading.BlockOnUIThread(graphics.ApplyChanges);
                Thread.Sleep(500);
                Graphics.init(GraphicsDevice, graphics);

                Graphics.finalize_init(YEA.CORE.RESIZE_WIDTH, YEA.CORE.RESIZE_HEIGHT);
                Input.LoadContent();
                // Set last, so that Update starts the first frame only after Graphics and Input
                // are initialised.
                do_update = true;
            });
        }
        protected override void LoadContent()
        {
            // Graphics draws through this shared batch, and setup_first_frame_alias_by_yanfly_core
            // also uses it directly.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Graphics.SpriteBatch = spriteBatch;
        }

        protected override void UnloadContent() { }

        int wakeup_timer_duration = 30;
        int wakeup_timer = -1;
        bool first_frame = true;
        /// <summary>
        /// Runs over 32 Update calls. A timer of -1 means no wake-up is in progress; the timer then
        /// counts from 30 down to 0, and only the call that finds it at 0 calls SceneManager.resume
        /// and resets the timer to -1.
        /// </summary>
        void WakeUp()
        {
            // Frame 1
            if (wakeup_timer == -1)
            {
                graphics.ApplyChanges();
                wakeup_timer = wakeup_timer_duration;
                return;
            }
            // Frames 2-31
            if (wakeup_timer > 0)
            {
                wakeup_timer--;
                return;
            }
            
            // Frame 32
            SceneManager.resume();
            Resuming = false;
            wakeup_timer = -1; // Reset

        }
        protected override void Update(GameTime gameTime)
        {
            // Wake-up takes priority, so neither the fiber nor input nor sound is updated until it
            // finishes.
            if (Resuming)
            {
                WakeUp();
            }
            else if (do_update && !paused)
            {
                if (first_frame)
                {
                    setup_first_frame();
                }
                else if (SceneManager.scene != null)
                {
                    // One game step: the scene loop carries on inside the fiber until control
                    // comes back here.
                    game_thread.resume();
                }
                else
                {
                    // A null scene ends the game.
                    Exit();
                }
                // Cleared after the step, so the next step waits until Draw has run.
                do_update = false;
                Input.update(true);
                Sound.update();
            }
            base.Update(gameTime);
        }

        void setup_first_frame_alias_by_yanfly_core()
        {
            // SceneManager gets a reference to this game before the fiber starts running scenes.
            SceneManager._xna_game = this;

            spriteBatch.Begin();
            spriteBatch.Draw(Graphics.mono_t, Vector2.Zero, Color.White);
            spriteBatch.End();


            // The fiber is created and resumed once here; every later step comes from Update.
            game_thread = new Fiber(new Action(SceneManager.run), "Game_Fiber");
            game_thread.resume();
            Sound.data_system = Globals.data_system;
            // Clearing this lets Draw call Graphics.Draw and re-arm do_update, and lets
            // OnDeactivated request a wake-up.
            first_frame = false;
        }
        /// <summary>
        /// The three setup_first_frame methods form a chain: setup_first_frame calls the pellatro_mouse
        /// version, which calls the yanfly_core version, so each layer runs around the one below
        /// it.
        /// </summary>
        [AliasAttribute("setup_first_frame", "setup_first_frame_alias_by_yanfly_core")]
        protected void setup_first_frame_alias_by_pellatro_mouse()
        {
            // The screen is resized before the core setup starts the fiber, and the Font defaults
            // are set only after that setup returns.
            Graphics.resize_screen(YEA.CORE.RESIZE_WIDTH, YEA.CORE.RESIZE_HEIGHT, false);
            setup_first_frame_alias_by_yanfly_core();

            Font.default_name = YEA.CORE.FONT_NAME[0];
            Font.default_size = 24;  //Default: 24
            Font.default_bold = false;
            Font.default_italic = false;
            Font.default_shadow = false; // Default: false
            Font.default_outline = true; //Default: true
            Font.default_color = YEA.CORE.FONT_COLOUR;
            Font.default_out_color = YEA.CORE.FONT_OUTLINE_COLOUR;
        }
        [AliasAttribute("setup_first_frame", "setup_first_frame_alias_by_pellatro_mouse")]
        protected void setup_first_frame()
        {
            setup_first_frame_alias_by_pellatro_mouse();
            // Setup mouse sprite
            Globals.mouse = new Sprite_Mouse();
        }

        protected override void Draw(GameTime gameTime)
        {
            // Nothing is drawn before the first frame or while a wake-up is in progress.
            if (!Resuming && !first_frame)
            {
                Graphics.Draw();
            }
            base.Draw(gameTime);
            // Until the first frame is set up, only the start-up task sets it (Draw leaves it as
            // it is, so a task that ends between Update and Draw is not lost); after that, each
            // Draw allows one more game step.
            if (!first_frame) do_update = true;
        }

        protected override void OnExiting(object sender, EventArgs args)
        {
            Graphics.SetRenderTarget(null);
            // The game fiber is aborted before the base class shuts down.
            game_thread.abort();
            base.OnExiting(sender, args);
        }
        /// <summary>
        /// Called from Update once no scene is left.
        /// </summary>
        public void Exit()
        {
            base.Exit();
        }
        /// <summary>
        /// Set by OnDeactivated and cleared by OnActivated. While it is set, Update neither steps
        /// the game nor updates input and sound.
        /// </summary>
        bool paused;
    }
}
