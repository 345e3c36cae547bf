/*
 * Drives the scene flow. The current scene lives in _scene: call pushes it onto a stack that
 * @return pops back, and @goto replaces it outright. run loops on the current scene's main until
 * _scene becomes null, while xna_start only records the game and starts the first scene. exit and
 * resume move the app back to the title scene or restore subsystems before the scene resumes.
 */
using System;
using GenericsPlus;
using Microsoft.Xna.Framework.Graphics;
using RGSS_XNA;

namespace RGSS_XNA
{
    internal static class SceneManager
    {
        internal static Scene_Base _scene = null;

        private static RList<Scene_Base> stack = new RList<Scene_Base>();
        private static Bitmap _background_bitmap = null;
        private static Scene_Base old_scene = null;
        internal static RpgmGame _xna_game;

        internal static void run()
        {
            DataManager.init();
            // use_midi reads Globals.data_system, so it is checked only after DataManager.init.
            if (use_midi) Sound.setup_midi();
            _scene = first_scene_class();

            // Main loop
            while (_scene != null)
            {
                _scene.main();
            }

            // The device is set on the UI thread, which runs queued work while it waits for the fiber.
            Microsoft.Xna.Framework.Threading.BlockOnUIThread(() => Graphics.SetRenderTarget(null));
            Fiber.yield();
        }

        internal static void xna_start(RpgmGame game)
        {
            _xna_game = game;

            DataManager.init();
            if (use_midi) Sound.setup_midi();
            _scene = first_scene_class();
            _scene.start();
            _scene.post_start();
        }

        internal static Scene_Base first_scene_class_overwritten_by_DraneRex()
        {
            if (Globals.BTEST)
                return new Scene_Battle();
            return new Scene_Title();
        }

        [Overwrite]
        internal static Scene_Base first_scene_class()
        {
            if (Globals.BTEST)
                return (Scene_Base)new Scene_Battle();
            // Outside battle test, the game opens on IBG_PT rather than Scene_Title; this is the
            // version that run and xna_start call.
            return (Scene_Base)new IBG_PT();
        }

        internal static bool use_midi { get { return Globals.data_system.opt_use_midi; } }
        internal static Scene_Base scene { get { return _scene; } }
        internal static Scene_Battle battle_scene
        {
            get
            {
                Scene_Battle battle;
                if ((battle = scene as Scene_Battle) == null) battle = null;
                return battle;
            }
        }
        /// <summary>
        /// Compares exact runtime types, so a subclass of scene_class does not match.
        /// </summary>
        internal static bool scene_is(Type scene_class)
        {
            return _scene.GetType() == scene_class;
        }

        internal static void @goto(Scene_Base scene)
        {
            _scene = scene;
        }

        public static void call(Scene_Base scene)
        {
            // Scenes come back through @return in last-in, first-out order.
            stack.push(_scene);
            _scene = scene;
        }

        internal static void @return()
        {
            _scene = SceneManager.stack.pop();
        }

        internal static void clear()
        {
            SceneManager.stack.Clear();
        }

        internal static void exit()
        {
            // An existing title scene is kept. Any other scene is replaced by a fresh Scene_Title
            // with the stack emptied. In both cases the app is only sent to the background.
            if(SceneManager.scene is Scene_Title) {} else
            {
                SceneManager.clear();
                SceneManager._scene = new Scene_Title();
            }
            ((Android.App.Activity)Microsoft.Xna.Framework.Game.Activity).MoveTaskToBack(true);
        }

        internal static void snapshot_for_background()
        {
            // Frees the previous snapshot first, then blurs the new capture for use as the
            // backdrop returned by background_bitmap.
            if (SceneManager._background_bitmap != null)
                SceneManager._background_bitmap.dispose();
            SceneManager._background_bitmap = Graphics.snap_to_bitmap();
            SceneManager._background_bitmap.blur();
        }

        internal static Bitmap background_bitmap
        {
            get
            {
                return _background_bitmap;
            }
        }

        public static void resume()
        {
            Cache.resume();
            Sound.resume();
            Font.resume();
            Input.resume();
            Graphics.resume();
            Tilemap.resume();
            /* Restore iconset cache */
            Globals.game_temp.iconset = Cache.system("Iconset");
            // The scene resumes last, after every subsystem and the iconset are back.
            scene.resume();
        }
    }
}
