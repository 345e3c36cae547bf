/*
 * Base for every scene. main drives the life cycle: start and post_start, then update repeatedly
 * until SceneManager.scene refers to another object, then pre_terminate and terminate. Subclasses
 * override these hooks. update_basic advances Graphics and Input and uses reflection to update
 * every Window held in an instance field, and terminate disposes those windows the same way.
 * resume only sets a flag; the next update_basic tears the scene down and starts it again, so its
 * viewport and windows are recreated.
 */
using System;
using System.Reflection;
using GenericsPlus;

namespace RGSS_XNA
{
    //==============================================================================
    // ■ Scene_Base
    //------------------------------------------------------------------------------
    // 　游戏中所有场景的超类。
    //==============================================================================
    internal class Scene_Base
    {
        //--------------------------------------------------------------------------
        // ○ Instance Variables
        //--------------------------------------------------------------------------
        // viewport
        internal Viewport viewport;
        /// <summary>
        /// Set by resume and consumed by update_basic, which rebuilds the scene once.
        /// </summary>
        private bool invalid;
        /// <summary>
        /// Public and non-public instance fields are scanned for windows. GetFields does not return
        /// private fields declared in a base class, so a Window kept in one of those is neither
        /// updated nor disposed.
        /// </summary>
        private BindingFlags bindingFlags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        //--------------------------------------------------------------------------
        // ○ Object Initialization
        //--------------------------------------------------------------------------
        public Scene_Base()
        {
        }
        //--------------------------------------------------------------------------
        // ● Main processing
        //--------------------------------------------------------------------------
        internal virtual void main()
        {
            start();
            post_start();
            // scene_changing is checked only between updates, so a scene change made during update
            // takes effect after that update has returned.
            while (!scene_changing)
            {
                update();
            }
            pre_terminate();
            terminate();
        }
        internal virtual void start()
        {
            // An override that skips this leaves viewport null, and dispose_main_viewport would
            // then throw.
            create_main_viewport();
        }
        //--------------------------------------------------------------------------
        // ● Post processing for starting
        //--------------------------------------------------------------------------
        internal virtual void post_start()
        {
            // The transition runs first, then input is refreshed once before the first update.
            perform_transition();
            Input.update();
        }
        //--------------------------------------------------------------------------
        // * Scene Change OK?
        //--------------------------------------------------------------------------
        internal bool scene_changing
        {
            // Also true when SceneManager.scene is null.
            get { return SceneManager.scene != this; }
        }
        //--------------------------------------------------------------------------
        // ● Update frame
        //--------------------------------------------------------------------------
        internal virtual void update()
        {
            update_basic();
        }
        //--------------------------------------------------------------------------
        // ● Update frame (basic)
        //--------------------------------------------------------------------------
        internal virtual void update_basic()
        {
            Graphics.update();
            // Rebuild after resume: the old windows and viewport are freed, and the flag is
            // cleared before start so that one resume call causes one rebuild. start and
            // post_start then recreate everything with a new transition.
            if (invalid)
            {
                pre_terminate();
                terminate();
                invalid = false;
                start();
                post_start();
            }
            Input.update();
            update_all_windows();
        }
        //--------------------------------------------------------------------------
        // ● Preprocessing for termination
        //--------------------------------------------------------------------------
        internal virtual void pre_terminate() { }
        //--------------------------------------------------------------------------
        // ● Termination processing
        //--------------------------------------------------------------------------
        internal virtual void terminate()
        {
            // The screen is frozen before the windows and the viewport are disposed.
            Graphics.freeze();
            dispose_all_windows();
            dispose_main_viewport();
        }
        //--------------------------------------------------------------------------
        // ● Transition Execution
        //--------------------------------------------------------------------------
        internal virtual void perform_transition()
        {
            Graphics.transition(transition_speed);
        }
        //--------------------------------------------------------------------------
        // ● Get Transition Speed 
        //--------------------------------------------------------------------------
        internal virtual int transition_speed
        {
            // Frame count passed to Graphics.transition; subclasses override it to change the
            // speed.
            get { return 10; }
        }
        //--------------------------------------------------------------------------
        // ● Create main viewport
        //--------------------------------------------------------------------------
        internal virtual void create_main_viewport()
        {
            viewport = new Viewport("Scene VP");
            // A new viewport is created on every start, including each rebuild after resume.
            viewport.z = 200;
        }
        //--------------------------------------------------------------------------
        // ● Free main viewports
        //--------------------------------------------------------------------------
        internal virtual void dispose_main_viewport()
        {
            viewport.dispose();
        }
        //--------------------------------------------------------------------------
        // ● Update all windows
        //--------------------------------------------------------------------------
        internal virtual void update_all_windows()
        {
            // Scans the fields of the runtime type. Null fields and values that are not windows
            // are skipped, and windows held inside arrays or lists are not reached.
            GetType().GetFields(bindingFlags).each(field =>
            {
                object value = field.GetValue(this);
                if (value is Window)
                {
                    (value as Window).update();
                }
            });
        }
        //--------------------------------------------------------------------------
        // ● Free all windows
        //--------------------------------------------------------------------------
        internal virtual void dispose_all_windows()
        {
            // Same scan as update_all_windows; each field still refers to its window after
            // disposal.
            GetType().GetFields(bindingFlags).each(field =>
            {
                object value = field.GetValue(this);
                if (value is Window)
                {
                    (value as Window).dispose();
                }
            });
        }
        //--------------------------------------------------------------------------
        // * Get Back to Original Screen
        //--------------------------------------------------------------------------
        internal virtual void return_scene()
        {
            SceneManager.@return();
        }
        //--------------------------------------------------------------------------
        // * Gradually Fade Out BGM/BGS/ME
        //--------------------------------------------------------------------------
        internal virtual void fadeout_all()
        {
            // Defaults to 1000 ms.
            fadeout_all(1000);
        }
        internal virtual void fadeout_all(int time)
        {
            global::RPG.BGM.fade(time);
            global::RPG.BGS.fade(time);
            global::RPG.ME.fade(time);
            // Milliseconds become frames with integer division: at a frame_rate of 60, 1000 ms
            // gives 60 frames and 500 ms gives 30.
            Graphics.fadeout(time * Graphics.frame_rate / 1000);
            // BGM, BGS and ME are stopped only after the screen fade call has returned.
            global::RPG.BGM.stop();
            global::RPG.BGS.stop();
            global::RPG.ME.stop();
        }
        //--------------------------------------------------------------------------
        // ● Check Game over
        //--------------------------------------------------------------------------
        internal virtual void check_gameover()
        {
            // Switches to Scene_Gameover; main's loop ends once SceneManager.scene is no longer
            // this scene.
            if (Globals.game_party.all_dead)
            {
                SceneManager.@goto(new Scene_Gameover());
            }
        }
        //--------------------------------------------------------------------------
        // ● Execute Resume
        //--------------------------------------------------------------------------
        public virtual void resume()
        {
            // Only marks the scene; the teardown and restart happen in the next update_basic,
            // inside the normal update flow.
            invalid = true;
        }
    }
}
