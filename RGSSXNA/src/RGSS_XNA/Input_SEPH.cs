/*
 * Implements the command queries press, trigger and repeat over the bindings in input_mapping, and
 * the per-frame update that snapshots touches, pad, keyboard and sticks and then advances the
 * repeat counters. Every query logs its command for the overlay's highlighting.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using GenericsPlus;

namespace RGSS_XNA
{
    public static partial class Input
    {
        /// <summary>
        /// Filled by every command query and emptied by draw.
        /// </summary>
        static List<Command> commandRequested = new List<Command>();


        //Input.repeat?
        public static bool seph_mouse_input_repeat_qm(Command command)
        {
            commandRequested.Add(command);
            CommandList rList = input_mapping[command];
            // Trace: held from frame 1 with no counter, it returns true; the update then sets 1,
            // frames 2 to 15 see 1 to 14 and return false, and frame 16 sees 15, returns true and
            // the counter restarts.
            bool result = press(command);
            if (result)
            {
                if (command_repeats.ContainsKey(command) && command_repeats[command] < repeat_timer)
                {
                    command_repeats_press[command] = true;
                    return false;
                }
                else
                {
                    command_repeats_press[command] = false;
                    return true;
                }
            }
            return result;
        }


        //Input.trigger?
        static bool already_triggered = false;
        public static bool seph_mouse_input_trigger_qm(Command command)
        {
            commandRequested.Add(command);
            CommandList rList = input_mapping[command];
            // Only one trigger can succeed per frame: after a true result, every later trigger for
            // any command returns false until the next update.
            if (already_triggered) return false;
            bool output = false;

            foreach (Buttons b in rList.buttons)
            {
                output |= buttonClick(b);
            }
            foreach (Sticks s in rList.sticks)
            {
                output |= stickClick(s);
            }
            foreach (Keys k in rList.keys)
            {
                output |= keyClick(k);
            }
            if (rList.backButton)
            {
                output |= clickBackbutton();
            }
            already_triggered = output;
            return output;
        }


        private static bool clickBackbutton()
        {
            // Fires on release: pressed in the previous update and not pressed now.
            return !BackButtonPressed && oldBackButtonPressed;
        }


        //Input.press?
        public static bool press(Command command)
        {
            // Level test: true while any bound button, stick or key is down; the back button is
            // not consulted.
            commandRequested.Add(command);
            CommandList rList = input_mapping[command];
            bool output = false;

            foreach (Buttons b in rList.buttons)
            {
                output |= buttonPress(b);
            }
            foreach (Sticks s in rList.sticks)
            {
                output |= stickPress(s);
            }
            foreach (Keys k in rList.keys)
            {
                output |= keyPress(k);
            }
            return output;
        }


        /// <summary>
        /// Scratch buffer for the repeat counter keys; its ten slots bound how many commands can
        /// hold counters at once.
        /// </summary>
        static Command[] keys = new Command[10]
        {
            Command.EMPTY,
            Command.EMPTY,
            Command.EMPTY,
            Command.EMPTY,
            Command.EMPTY,
            Command.EMPTY,
            Command.EMPTY,
            Command.EMPTY,
            Command.EMPTY,
            Command.EMPTY
        };

        public static void seph_mouse_input_update(bool main)
        {
            if (!main) { return; }

            oldBackButtonPressed = BackButtonPressed;
            BackButtonPressed = false;

            if (wpTouches != null)
            {
                // Copied before wpTouches is replaced, so the old list keeps last frame's touches.
                oldWpTouches = new List<FakeTouch>(wpTouches);
            }

            wpTouches = new List<FakeTouch>();

            realTouches = TouchPanel.GetState();

            foreach (TouchLocation tl in realTouches)
            {
                FakeTouch ft = new FakeTouch(new Vector2(tl.Position.X, tl.Position.Y));
                ft.location = tl;
                wpTouches.Add(ft);
            }

            // oldGamepad takes last frame's merged state, so button edges include touch buttons.
            oldGamepad = gamepad;
            gamepad = GamePad.GetState(PlayerIndex.One);
            controls_movable = !Globals.game_switches[221];

            // Order matters: the touch merge needs the fresh pad and controls_movable, and
            // TestSticks reads the merged pad.
            gamepad = makeGamePadStateDpad();
            Update_Keyboard();
            TestSticks();

            already_triggered = false;
            command_repeats.Keys.CopyTo(keys, 0);

            for (var i = 0; i < command_repeats.Keys.Count; i++)
            {
                if (keys[i] != Command.EMPTY && !command_repeats_press.ContainsKey(keys[i])) command_repeats.Remove(keys[i]);
                keys[i] = Command.EMPTY;
            }
            // Each command held at a repeat query starts or advances its counter; a counter at or
            // past repeat_timer restarts at 1.
            foreach (Command k in command_repeats_press.Keys)
            {
                if (!command_repeats.ContainsKey(k) || command_repeats[k] >= repeat_timer)
                    command_repeats[k] = 1;
                else command_repeats[k]++;
            }
            command_repeats_press.Clear();

            return;
        }
    }
}
