/*
 * Turns gamepad, keyboard and on-screen touch controls into frame-based input queries, and draws
 * the touch overlay. Each main update, handled in the other part of this class, reads the touches
 * and player one's gamepad. It folds touches on the left circle into D-pad presses and touches on
 * the right circle's quadrants into face buttons, then refreshes the keyboard and classifies the
 * sticks; the previous frame's copies of these states give the click and hold edges. Every command
 * query appends to commandRequested, which draw reads to light and fade the matching controls and
 * then empties. LoadContent must run before draw or touch mapping, because it loads the texture,
 * cuts the cells and first places the control rectangles, sized from display density through
 * inputScale.
 */
using System;
using System.Collections.Generic;
using RGSS_XNA;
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
        /// Direction of a stick as TestStick classifies it: Inactive when its position is NaN,
        /// Resting when its length is at or under StickSensibility, otherwise the dominant axis.
        /// </summary>
        enum StickState
        {
            Inactive,
            Resting,
            Up,
            Down,
            Left,
            Right
         }
        
        /// <summary>
        /// Maps symbol-style command names, colon included, to Command values for the string
        /// overloads of press and trigger.
        /// </summary>
        static RDictionary<string, Command> string_to_command = new RDictionary<string, Command>(){
        {":DOWN",     Command.DOWN},
        {":LEFT",     Command.LEFT},
        {":RIGHT",    Command.RIGHT},
        {":UP",       Command.UP},
        {":A",         Command.A},
        {":B",         Command.B},
        {":C",         Command.C},
        {":X",         Command.X},
        {":Y",         Command.Y},
        {":Z",         Command.Z},
        {":L",         Command.L},
        {":R",         Command.R},
        {":SHIFT",     Command.SHIFT},
        {":CTRL",      Command.CTRL},
        {":ALT",       Command.ALT},
        {":F5",        Command.F5},
        {":F6",        Command.F6},
        {":F7",        Command.F7},
        {":F8",        Command.F8},
        {":F9",        Command.F9},
        {":START",     Command.START},
        {":ADD",       Command.ADD},
        {":SUBTRACT",  Command.SUBTRACT},
        {":EMPTY",     Command.EMPTY}
    };
        static Vector2 off = new Vector2(128, 64) / 2;
        /// <summary>
        /// Command to CommandList binding; press and trigger OR together every button, stick and
        /// key in the list, and trigger also checks the back button when the list asks for it.
        /// change_control replaces one entry at a time.
        /// </summary>
        internal static RDictionary<Command, CommandList> input_mapping;
        /// <summary>
        /// Set by LoadContent; draw does nothing until then, since the texture, cells and control
        /// rectangles it uses are built there.
        /// </summary>
        static bool content_loaded = false;
        
        static Vector2 c1 = Vector2.One * 64;
        static Vector2 c2 = new Vector2(128, 64);

        static int jpx = 1;
        static int jpy = 2;

        /// <summary>
        /// Current and previous keyboard snapshots, shifted once per update by Update_Keyboard; the
        /// key edge tests compare the two.
        /// </summary>
        static KeyboardState keyboard;
        static KeyboardState oldKeyboard;
        /// <summary>
        /// Zero means not yet computed; the inputScale getter fills it on first read.
        /// </summary>
        static float _inputScale = 0;

        /// <summary>
        /// Radius in pixels of the D-pad's neutral centre, where touches give no direction; it is
        /// set only when inputScale is first computed, so it stays 0 until something reads
        /// inputScale.
        /// </summary>
        static float moveCircleSize;

        /// <summary>
        /// Scale applied to the 128-pixel texture cells so each control is at most 15 mm across and
        /// no more than a quarter of the screen's shorter side; computed once from Android display
        /// metrics.
        /// </summary>
        public static float inputScale 
        {
            get
            {
                if (_inputScale == 0)
                {
                    Android.Util.DisplayMetrics outMetrics = new Android.Util.DisplayMetrics();
                    ((Android.App.Activity)Microsoft.Xna.Framework.Game.Activity).WindowManager.DefaultDisplay.GetMetrics(outMetrics);
                    // Dots per inch divided by 25 approximates pixels per millimetre, an inch
                    // being 25.4 mm.
                    float py = ((int)outMetrics.DensityDpi) / 25f;
                    float physicalSize = System.Math.Min(outMetrics.HeightPixels, outMetrics.WidthPixels) / py;
                    // Example: 320 dpi gives 12.8 px/mm; a 1080-pixel short side is about 84 mm, a
                    // quarter of that is 21 mm, capped to 15 mm, so 192 px, a scale of 1.5 and a
                    // moveCircleSize of 48.
                    float inputSize = System.Math.Min(15f, physicalSize / 4f);
                    float inputSizePixels = inputSize * py;
                    _inputScale = inputSizePixels / 128f;

                    moveCircleSize = 32f * _inputScale;
                }
                return _inputScale;
            } 
        }

        static int _activePlayerIndex = 0;

        public static int activePlayerIndex
        {
            get
            {
                return _activePlayerIndex;
            }
        }
        
        
        /// <summary>
        /// True only on the first frame a key is down: down now and up in the previous snapshot.
        /// </summary>
        public static bool keyClick(Keys key)
        {

            if (keyboard.IsKeyDown(key) && oldKeyboard.IsKeyUp(key))
                return true;
            
            return false;
        }


        /// <summary>
        /// True from the second consecutive frame the key is down; false on the first frame, unlike
        /// keyPress.
        /// </summary>
        public static bool keyHold(Keys key)
        {
            if (keyboard.IsKeyDown(key) && oldKeyboard.IsKeyDown(key))
                return true;

            return false;
        }

        public static bool keyPress(Keys key)
        {
            if (keyboard.IsKeyDown(key))
                return true;

            return false;
        }

        /// <summary>
        /// Tests only the current stick state and never the previous frame, so for directions it
        /// gives the same answer as stickPress; it also answers the right stick's Resting query and
        /// its Active query (any state but Inactive), which stickPress does not.
        /// </summary>
        public static bool stickHold(Sticks sticks)
        {
            switch (sticks)
            {
                case Sticks.LeftStickDown:
                    return stick_states[0] == StickState.Down;
                case Sticks.LeftStickUp:
                    return stick_states[0] == StickState.Up;
                case Sticks.LeftStickRight:
                    return stick_states[0] == StickState.Right;
                case Sticks.LeftStickLeft:
                    return stick_states[0] == StickState.Left;
                case Sticks.RightStickDown:
                    return stick_states[1] == StickState.Down;
                case Sticks.RightStickUp:
                    return stick_states[1] == StickState.Up;
                case Sticks.RightStickRight:
                    return stick_states[1] == StickState.Right;
                case Sticks.RightStickLeft:
                    return stick_states[1] == StickState.Left;
                case Sticks.RightStickResting:
                    return stick_states[1] == StickState.Resting;
                case Sticks.RightStickActive:
                    return stick_states[1] != StickState.Inactive;
                default:
                    break;
            }

            return false;
        }

        public static float StickSensibility = 0.5f;
        /// <summary>
        /// Index 0 is the left stick, 1 the right; TestSticks copies current into old before
        /// reclassifying, which gives stickClick its edge.
        /// </summary>
        static StickState[] old_stick_states = { StickState.Resting, StickState.Resting };
        static StickState[] stick_states = { StickState.Resting, StickState.Resting };
        /// <summary>
        /// Virtual joypad slots parallel to the stick arrays; updateVirtualJoypad refills
        /// vjoypad_position each frame, and an X of NaN means no input for that slot.
        /// </summary>
        static bool[] vjoypad_active = new bool[2];
        static bool[] old_vjoypad_active = new bool[2];
        static Vector2[] vjoypad_position = new Vector2[2];
        static Vector2[] vjoypad_px_neutral = new Vector2[2] ;
        static Vector2[] vjoypad_px_current = new Vector2[2];
        static Microsoft.Xna.Framework.Color[] vjoypad_color = new Microsoft.Xna.Framework.Color[] { Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.White };
                

        /// <summary>
        /// True on every frame the stick is classified in that direction; Resting and Active
        /// queries return false here.
        /// </summary>
        public static bool stickPress(Sticks sticks)
        {
            switch (sticks)
            {
                case Sticks.LeftStickDown:
                    return stick_states[0] == StickState.Down;
                case Sticks.LeftStickUp:
                    return stick_states[0] == StickState.Up;
                case Sticks.LeftStickRight:
                    return stick_states[0] == StickState.Right;
                case Sticks.LeftStickLeft:
                    return stick_states[0] == StickState.Left;
                case Sticks.RightStickDown:
                    return stick_states[1] == StickState.Down;
                case Sticks.RightStickUp:
                    return stick_states[1] == StickState.Up;
                case Sticks.RightStickRight:
                    return stick_states[1] == StickState.Right;
                case Sticks.RightStickLeft:
                    return stick_states[1] == StickState.Left;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Direction queries are true only on the frame the stick enters that direction.
        /// </summary>
        public static bool stickClick(Sticks sticks)
        {
            switch (sticks)
            {
                case Sticks.LeftStickDown:
                    return (stick_states[0] == StickState.Down) && (old_stick_states[0] != StickState.Down);
                case Sticks.LeftStickUp:
                    return stick_states[0] == StickState.Up && (old_stick_states[0] != StickState.Up);
                case Sticks.LeftStickRight:
                    return stick_states[0] == StickState.Right && (old_stick_states[0] != StickState.Right);
                case Sticks.LeftStickLeft:
                    return stick_states[0] == StickState.Left && (old_stick_states[0] != StickState.Left);
                // The Resting query fires on the frame a stick goes from Resting to Inactive, that
                // is, when its position becomes NaN after lying in the neutral zone.
                case Sticks.LeftStickResting:
                    return stick_states[0] == StickState.Inactive && (old_stick_states[0] == StickState.Resting);
                case Sticks.RightStickDown:
                    return stick_states[1] == StickState.Down && (old_stick_states[1] != StickState.Down);
                case Sticks.RightStickUp:
                    return stick_states[1] == StickState.Up && (old_stick_states[1] != StickState.Up);
                case Sticks.RightStickRight:
                    return stick_states[1] == StickState.Right && (old_stick_states[1] != StickState.Right);
                case Sticks.RightStickLeft:
                    return stick_states[1] == StickState.Left && (old_stick_states[1] != StickState.Left);
                case Sticks.RightStickResting:
                    return stick_states[1] == StickState.Inactive && (old_stick_states[1] == StickState.Resting);
                default:
                    break;
            }

            return false;
        }



        /// <summary>
        /// gamepad and oldGamepad hold merged states that already include the touch-control
        /// buttons, so a tap on an on-screen quadrant clicks like a real button.
        /// </summary>
        public static bool buttonClick(Buttons key)
        {
            if (gamepad.IsButtonDown(key) && !oldGamepad.IsButtonDown(key))
                return true;
            
            return false;
        }


        public static bool buttonHold(Buttons key)
        {
            if (gamepad.IsButtonDown(key) && oldGamepad.IsButtonDown(key))
                return true;

            return false;
        }

        public static bool buttonPress(Buttons key)
        {
            if (gamepad.IsButtonDown(key))
                return true;

            return false;
        }

        /// <summary>
        /// Grid of 128-pixel texture cells; the first index is the column (x), the second the row
        /// (y).
        /// </summary>
        static Rectangle[,] move_rects;
        public static bool connected = false;
        /// <summary>
        /// Touches of the current and previous update, each FakeTouch pairing a position with its
        /// TouchLocation.
        /// </summary>
        static List<FakeTouch> wpTouches = new List<FakeTouch>();
        static List<FakeTouch> oldWpTouches = new List<FakeTouch>();
        static Texture2D move;
        static TouchCollection realTouches;
        /// <summary>
        /// Back-button state for the previous and current update; clickBackbutton fires when it
        /// goes from pressed to released.
        /// </summary>
        static bool oldBackButtonPressed;
        static bool BackButtonPressed;
      
        /// <summary>
        /// Control rectangles: 0 is the D-pad circle and 1 the button circle; 2, 3, 8 and 9 are the
        /// button circle's lower-left, lower-right, upper-right and upper-left quadrants; 4 to 7
        /// are inset copies of those quadrants used for touch hits, which leaves dead gaps between
        /// the buttons.
        /// </summary>
        static Rectangle[] DPadDests;


        /// <summary>
        /// Places the D-pad circle, the button circle or both, each a 2r square where r is the
        /// scaled 128-pixel size; a later call moves only the circle whose position is given, and
        /// fix_outside clamps that centre so the whole circle stays on screen.
        /// </summary>
        private static void makeDpadDests(Vector2? position1, Vector2? position2, bool fix_outside)
        {
            float walk_size = 128f * inputScale;
            int r = (int)walk_size;
            PresentationParameters pp = Graphics.Device.PresentationParameters;
            int h = pp.BackBufferHeight;
            int w = pp.BackBufferWidth;
            Point p1 = Point.Zero;
            Point p2 = Point.Zero;
            // First call: default centres sit two radii in from the lower-left and lower-right
            // corners of the back buffer, and the array is allocated.
            if (DPadDests == null)
            {
                p1 = new Point(2 * r, h - 2 * r);
                p2 = new Point(w - 2 * r, h - 2 * r);
                DPadDests = new Rectangle[10];
            }
            else
            {
                if (position1.HasValue)
                    p1 = new Point((int)position1.Value.X, (int)position1.Value.Y);
                if (position2.HasValue)
                    p2 = new Point((int)position2.Value.X, (int)position2.Value.Y);                
            }

            // A null position leaves its point at Point.Zero, so this X test is what skips
            // rebuilding the circle that was not passed.
            if (p1.X != 0)
            {
                // Clamp example: with r at 192 and a 1280-wide buffer, a centre at X 100 becomes
                // 192 and one at X 1200 becomes 1088.
                if (fix_outside)
                {
                    p1.X = Math.Min(Math.Max(p1.X, r), w - r);
                    p1.Y = Math.Min(Math.Max(p1.Y, r), h - r);
                }
                Rectangle button_place = new Rectangle(p1.X - r, p1.Y - r, 2 * r, 2 * r);
                DPadDests[0] = button_place;
            }
            if (p2.X != 0)
            {
                if (fix_outside)
                {
                    p2.X = Math.Min(Math.Max(p2.X, r), w - r);
                    p2.Y = Math.Min(Math.Max(p2.Y, r), h - r);
                }
                Rectangle button_place = new Rectangle(p2.X - r, p2.Y - r, 2 * r, 2 * r);

                DPadDests[1] = button_place;

                // Quadrants of the button circle, split at its centre; each is r by r.
                DPadDests[2] = new Rectangle(p2.X - r, p2.Y, r, r);
                DPadDests[3] = new Rectangle(p2.X, p2.Y, r, r);


                DPadDests[8] = new Rectangle(p2.X, p2.Y - r, r, r);
                DPadDests[9] = new Rectangle(p2.X - r, p2.Y - r, r, r);

                DPadDests[4] = DPadDests[2];
                DPadDests[5] = DPadDests[3];
                DPadDests[6] = DPadDests[8];
                DPadDests[7] = DPadDests[9];

                // Inflating by -r/6 shrinks each side by r/6; with r at 192, a 192-pixel square
                // loses 32 on every side and becomes 128.
                DPadDests[4].Inflate(-r / 6, -r / 6);
                DPadDests[5].Inflate(-r / 6, -r / 6);
                DPadDests[6].Inflate(-r / 6, -r / 6);
                DPadDests[7].Inflate(-r / 6, -r / 6);
            }
        }


        static GamePadState gamepad;
        static GamePadState oldGamepad;

        /// <summary>
        /// Per-circle drag flag: while it is set, touches on that circle relocate it instead of
        /// producing input.
        /// </summary>
        static bool[] moving_dpad = new bool[2] { false, false };
        /// <summary>
        /// Numeric-keypad code for the first held direction in the order up, down, left, right (8,
        /// 2, 4, 6), or 0 when none is held; opposite directions resolve to the earlier one.
        /// </summary>
        public static int dir4
        {
            get
            {
                commandRequested.Add(Command.UP);
                commandRequested.Add(Command.DOWN);
                commandRequested.Add(Command.LEFT);
                commandRequested.Add(Command.RIGHT);
                if (press(Command.UP))
                    return 8;
                else if (press(Command.DOWN))
                    return 2;
                else if (press(Command.LEFT))
                    return 4;
                else if (press(Command.RIGHT))
                    return 6;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Raw analog left thumbstick of the merged gamepad state; touches do not affect it.
        /// </summary>
        public static Vector2 dir8_smooth
        {
            get {
                return gamepad.ThumbSticks.Left;
            }
        }
        /// <summary>
        /// Eight-way numeric-keypad code: up or down combined with left or right gives 7, 9, 1 or
        /// 3; left is checked before right, so up with both left and right held gives 7.
        /// </summary>
        public static int dir8
        {
            get
            {
                
                if (press(Command.UP))
                {
                    if (press(Command.LEFT))
                        return 7;
                    else if (press(Command.RIGHT))
                        return 9;
                    else
                        return 8;
                }
                else if (press(Command.DOWN))
                {
                    if (press(Command.LEFT))
                        return 1;
                    else if (press(Command.RIGHT))
                        return 3;
                    else
                        return 2;
                }
                else if (press(Command.LEFT))
                    return 4;
                else if (press(Command.RIGHT))
                    return 6;
                else
                    return 0;
            }
        }

       
        /// <summary>
        /// Per-control enabled flags in the same order as cO slots 0 to 7; draw sets one when its
        /// command is queried and clears it once the fade runs out.
        /// </summary>
        static bool[] commandEnabled = new bool[8];
        
        
        static void Update_Keyboard()
        {
            oldKeyboard = keyboard;
            keyboard = Keyboard.GetState();
        }
        /// <summary>
        /// Fills vjoypad_position for TestSticks. Both slots are reset to NaN first, so slot 0's
        /// NaN test passes whenever the pad is connected: slot 0 takes the left thumbstick and slot
        /// 1 stays NaN.
        /// </summary>
        static void updateVirtualJoypad()
        {
            bool free_left = false;
            bool free_right = false;
            vjoypad_position[0].X = float.NaN;
            vjoypad_position[1].X = float.NaN;
            int half_w = Graphics.Device.PresentationParameters.BackBufferWidth / 2;
            if (gamepad.IsConnected)
            {
                GamePadThumbSticks ts = gamepad.ThumbSticks;
                if (ts.Left.Length() > vjoypad_position[0].Length() || float.IsNaN(vjoypad_position[0].X))
                {
                    vjoypad_position[0] = gamepad.ThumbSticks.Left;
                }
            }
            // The free flags start false and are not changed here, so both active flags come out
            // false; the previous array becomes old_vjoypad_active.
            old_vjoypad_active = vjoypad_active;
            vjoypad_active = new bool[] { free_left, free_right };
        }


        /// <summary>
        /// Rebinds one command; later press and trigger calls use the new list.
        /// </summary>
        public static void change_control(Command command, CommandList rList)
        {
            input_mapping[command] = rList;
        }

        /// <summary>
        /// Symbol-name overloads; the name goes through string_to_command, so ":C" queries
        /// Command.C.
        /// </summary>
        internal static bool press(string p)
        {
            return press(string_to_command[p]);
        }

        internal static bool trigger(string p)
        {
            return trigger(string_to_command[p]);
        }

        /// <summary>
        /// Must run after the gamepad has been merged for the frame, since it reads that state
        /// through updateVirtualJoypad.
        /// </summary>
        static void TestSticks()
        {
            updateVirtualJoypad();
            old_stick_states[0] = stick_states[0];
            old_stick_states[1] = stick_states[1];
            // Without a connected pad both sticks are forced to Resting, not Inactive, so the
            // Resting click queries do not fire on disconnection.
            if (gamepad.IsConnected)
            {
                TestStick(vjoypad_position[0], 0);
                TestStick(vjoypad_position[1], 1);
            }
            else
            {
                stick_states[0] = StickState.Resting;
                stick_states[1] = StickState.Resting;
            }
        }

        static void TestStick(Vector2 state, int pos)
        {
            
            //State is normal, we have to determine whether it rests, up, down, etc...
            if (float.IsNaN(state.X))
            {
                stick_states[pos] = StickState.Inactive;
                return;
            }
            // Example with StickSensibility at 0.5: (0.3, -0.6) is about 0.67 long and |Y| beats
            // |X|, so Down; (0.3, 0.3) is 0.42 long and rests. Equal |X| and |Y| fall to the
            // vertical branch.
            if (state.Length() > StickSensibility)
            {
                if (System.Math.Abs(state.X) > System.Math.Abs(state.Y))
                {
                    if (state.X > 0)
                    {
                        stick_states[pos] = StickState.Right;
                    }
                    else
                    {
                        stick_states[pos] = StickState.Left;
                    }
                }
                else
                {
                    // Thumbstick Y is positive upward, the opposite of the screen-space touch code
                    // in makeGamePadStateDpad.
                    if (state.Y > 0)
                    {
                        stick_states[pos] = StickState.Up;
                    }
                    else
                    {
                        stick_states[pos] = StickState.Down;    
                    }
                }
            }
            else
            {
                stick_states[pos] = StickState.Resting;
            }
        }


        /// <summary>
        /// Recomputed each update from game switch 221, being true while that switch is off; it
        /// gates entering drag mode and selects the base-circle texture cell.
        /// </summary>
        static bool controls_movable;


        /// <summary>
        /// Builds this frame's gamepad state from the touches plus the real pad just read into
        /// gamepad. A touch on the D-pad circle beyond moveCircleSize presses the direction of its
        /// dominant axis; a touch on the button circle beyond 25 scaled pixels presses the button
        /// of the inset quadrant it falls in. A new touch in either centre starts drag mode for
        /// that circle when controls_movable is set.
        /// </summary>
        private static GamePadState makeGamePadStateDpad()
        {
            Buttons buttons = 0;
            TouchLocation loc;
            

            ButtonState up = 0;
            ButtonState down = 0;
            ButtonState left = 0;
            ButtonState right = 0;

            outTouches.Clear();

            foreach (FakeTouch fp in wpTouches)
            {
                // A drag ends when its finger is released outside the circle's rectangle.
                if (moving_dpad[0] && fp.location.State == TouchLocationState.Released && !DPadDests[0].Contains(fp.Position))
                    moving_dpad[0] = false;
                if (moving_dpad[1] && fp.location.State == TouchLocationState.Released && !DPadDests[1].Contains(fp.Position))
                    moving_dpad[1] = false;
                              
                if (DPadDests[0].Contains(fp.Position))
                {
                    // In drag mode only a touch whose previous position was near the centre moves
                    // the circle; other touches on it are ignored.
                    if (moving_dpad[0])
                    {
                        loc = new TouchLocation();
                        fp.location.TryGetPreviousLocation(out loc);
                        Vector2 dist = (loc.Position - new Vector2(DPadDests[0].Center.X, DPadDests[0].Center.Y));
                        if (dist.Length() < moveCircleSize)
                        {
                            if (fp.location.State == TouchLocationState.Moved)
                            {
                                // While the finger moves, the circle follows it without clamping;
                                // continue keeps this touch from producing input.
                                makeDpadDests(fp.location.Position, null, false);
                                continue;
                            }
                            else
                            {
                                // Any other state, such as a release, drops the circle with
                                // clamping and leaves drag mode; break stops scanning the rest of
                                // this frame's touches.
                                makeDpadDests(fp.location.Position, null, true);
                                moving_dpad[0] = false;
                                break;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }


                    // The offset is in screen space, with Y growing downward. Example with
                    // moveCircleSize 48: an offset of (-20, 60) is about 63 long, |Y| wins and Y
                    // is positive, so DPadDown.
                    Vector2 distanza = (fp.Position - new Vector2(DPadDests[0].Center.X, DPadDests[0].Center.Y));
                    if (distanza.Length() > moveCircleSize)
                    {
                        
                        if (RGSS_XNA.Extensions.abs(distanza.X) > RGSS_XNA.Extensions.abs(distanza.Y))
                        {
                            if (distanza.X > 0)
                            {
                                right = ButtonState.Pressed;
                                buttons |= Buttons.DPadRight;
                            }
                            else
                            {
                                left = ButtonState.Pressed;
                                buttons |= Buttons.DPadLeft;
                            }
                        }
                        else
                        {
                            if (distanza.Y > 0)
                            {
                                down = ButtonState.Pressed;
                                buttons |= Buttons.DPadDown;
                            }
                            else
                            {
                                up = ButtonState.Pressed;
                                buttons |= Buttons.DPadUp;
                            }
                        }
                    }
                    else
                    {
                        if (controls_movable && fp.location.State == TouchLocationState.Pressed)
                            moving_dpad[0] = true;
                    }

                }
                else if (DPadDests[1].Contains(fp.Position))
                {
                    if (moving_dpad[1])
                    {
                        loc = new TouchLocation();
                        fp.location.TryGetPreviousLocation(out loc);
                        Vector2 dist = (loc.Position - new Vector2(DPadDests[1].Center.X, DPadDests[1].Center.Y));
                        // The button circle uses a fixed centre radius of 25 scaled units instead
                        // of moveCircleSize.
                        if (dist.Length() < inputScale * 25f)
                        {
                            if (fp.location.State == TouchLocationState.Moved)
                            {
                                makeDpadDests(null, fp.location.Position, false);
                                continue;
                            }
                            else
                            {
                                makeDpadDests(null, fp.location.Position, true);
                                moving_dpad[1] = false;
                                break;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }

                    Vector2 distanza = (fp.Position - new Vector2(DPadDests[1].Center.X, DPadDests[1].Center.Y));
                    if (distanza.Length() > inputScale * 25f)
                    {
                        // Touch mapping per inset quadrant: lower-left gives B, lower-right A,
                        // upper-right X and upper-left Y; points in the gaps between insets press
                        // nothing.
                        if (DPadDests[4].Contains(fp.Position))
                            buttons |= Buttons.B;
                        else if (DPadDests[5].Contains(fp.Position))
                            buttons |= Buttons.A;
                        else if (DPadDests[6].Contains(fp.Position))
                            buttons |= Buttons.X;
                        else if (DPadDests[7].Contains(fp.Position))
                            buttons |= Buttons.Y;
                    }
                    else
                    {
                        if (controls_movable && fp.location.State == TouchLocationState.Pressed)
                            moving_dpad[1] = true;
                    }
                }
            }

            // Thumbsticks and triggers come only from the real pad; every real button that is down
            // is ORed into the touch buttons.
            GamePadThumbSticks sticks = gamepad.ThumbSticks;
            GamePadTriggers triggers = gamepad.Triggers;
            foreach (Buttons b in Enum.GetValues(typeof(Buttons))) if (gamepad.IsButtonDown(b)) buttons |= b;
            GamePadButtons buttons2 = new GamePadButtons(buttons);
            // Each D-pad direction is pressed if either the real pad or a touch presses it.
            GamePadDPad pad = new GamePadDPad(
                gamepad.DPad.Up == ButtonState.Pressed ? ButtonState.Pressed : up,
                gamepad.DPad.Down == ButtonState.Pressed ? ButtonState.Pressed : down,
                gamepad.DPad.Left == ButtonState.Pressed ? ButtonState.Pressed : left,
                gamepad.DPad.Right == ButtonState.Pressed ? ButtonState.Pressed : right
                );

            return new GamePadState(sticks, triggers, buttons2, pad); 

        }

        static List<FakeTouch> outTouches = new List<FakeTouch>();

        /// <summary>
        /// Loads the overlay texture, cuts it into 128-pixel cells and places the controls. On
        /// later calls DPadDests already exists and no position is passed, so the controls stay
        /// where they were dragged.
        /// </summary>
        internal static void LoadContent()
        {
            move = (Texture2D)RGSS_XNA.Cache.system("Move2");
            move_rects = new Rectangle[4, 4];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    move_rects[i, j] = new Rectangle(128 * i, 128 * j, 128, 128);
                }
            }
            makeDpadDests(null, null, false);
            content_loaded = true;
        }

        /// <summary>
        /// Fade levels: 0 to 7 are the glows for right, down, left, up, B, C, A and CTRL when
        /// queried; 8 to 11 are brighter overlays for B, C, A and CTRL and 12 to 15 for right,
        /// down, left and up, set while the matching pad button is down; 16 and 17 are the two base
        /// circles.
        /// </summary>
        static byte[] cO = new byte[18];

        /// <summary>
        /// Equal colour and alpha values give white at opacity b/255 in premultiplied form, which
        /// suits BlendState.AlphaBlend.
        /// </summary>
        private static Microsoft.Xna.Framework.Color color(byte b)
        {
            return new Microsoft.Xna.Framework.Color(b / 255f, b / 255f, b / 255f, b / 255f);
        }

        /// <summary>
        /// Must follow the frame's command queries: it consumes commandRequested and clears it, so
        /// the commands asked for since the last draw light up.
        /// </summary>
        public static void draw(SpriteBatch SpriteBatch)
        {
            if (!content_loaded)
                return;
            byte brightness = 196;
            // Each draw fades slots 0 to 15 by 5; at 4 or less a slot snaps to 0 and, for slots 0
            // to 7, disables its control. Starting from 196, a slot reaches 1 after 39 draws and 0
            // on the 40th unless it is requested again.
            for (int i = 0; i < 16; i++)
            {
                if (cO[i] > 4)
                {
                    cO[i] -= 5;
                }
                else
                {
                    if (i < 8)
                        commandEnabled[i] = false;
                    cO[i] = 0;
                }
                                    
            }
            // Requests are applied after the fade, so a command queried every frame stays at full
            // brightness 196.
            foreach (Command c in commandRequested)
            {
                switch (c)
                {
                    case RGSS_XNA.Command.LEFT:
                        commandEnabled[2] = true;
                        cO[2] = brightness;
                        GamePadDPad DPad = gamepad.DPad;
                        if (DPad.Left == ButtonState.Pressed)
                            cO[14] = brightness;
                        break;
                    case RGSS_XNA.Command.RIGHT:
                        commandEnabled[0] = true;
                        cO[0] = brightness;
                        DPad = gamepad.DPad;
                        if (DPad.Right == ButtonState.Pressed)
                            cO[12] = brightness;
                        break;
                    case RGSS_XNA.Command.UP:
                        commandEnabled[3] = true;
                        cO[3] = brightness;
                        DPad = gamepad.DPad;
                        if (DPad.Up == ButtonState.Pressed)
                            cO[15] = brightness;
                        break;
                    case RGSS_XNA.Command.DOWN:
                        commandEnabled[1] = true;
                        cO[1] = brightness;
                        DPad = gamepad.DPad;
                        if (DPad.Down == ButtonState.Pressed)
                            cO[13] = brightness;
                        break;
                    case RGSS_XNA.Command.A:
                        commandEnabled[6] = true;
                        cO[6] = brightness;
                        // The A command's overlay follows the pad's X button and is drawn on the
                        // upper-right quadrant, where a touch produces X; likewise B goes on the
                        // lower-left, and C with pad A on the lower-right.
                        GamePadButtons Buttons = gamepad.Buttons;
                        if (Buttons.X == ButtonState.Pressed)
                            cO[10] = brightness;
                        break;
                    case RGSS_XNA.Command.B:
                        commandEnabled[4] = true;
                        cO[4] = brightness;
                        Buttons = gamepad.Buttons;
                        if (Buttons.B == ButtonState.Pressed)
                            cO[8] = brightness;
                        break;
                    case RGSS_XNA.Command.C:
                        commandEnabled[5] = true;
                        cO[5] = brightness;
                        Buttons = gamepad.Buttons;
                        if (Buttons.A == ButtonState.Pressed)
                            cO[9] = brightness;
                        break;
                    case RGSS_XNA.Command.CTRL:
                        commandEnabled[7] = true;
                        cO[7] = brightness;
                        if (gamepad.Buttons.Y == ButtonState.Pressed)
                            cO[11] = brightness;
                        break;
                    default:
                        break;
                }
            }
            
            // Each base circle takes the brightest of its four controls, capped at 128, so it is
            // at most half opaque.
            cO[16] = (byte)Math.Min((byte)128, Math.Max(Math.Max(Math.Max(cO[0], cO[1]), cO[2]), cO[3]));
            cO[17] = (byte)Math.Min((byte)128, Math.Max(Math.Max(Math.Max(cO[4], cO[5]), cO[6]), cO[7]));
            
            commandRequested.Clear();

            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            PresentationParameters pp = Graphics.Device.PresentationParameters;
            
            // Origin at the left middle of a cell, so arrows extend outward from the D-pad centre
            // and rotate about it: 0 is right, a half pi down, pi left and 1.5 pi up, since screen
            // Y grows downward.
            Vector2 DP_origin = new Vector2(0, move_rects[0,0].Center.Y);
            
            Vector2 DPad_point_center = new Vector2(DPadDests[0].Center.X, DPadDests[0].Center.Y);
            Vector2 JoyStick_point_center = new Vector2(DPadDests[1].Center.X, DPadDests[1].Center.Y);
            // Using the cell centre as origin draws the base circle centred on the control point,
            // scaled by inputScale.
            Vector2 rect_origin = new Vector2(move_rects[0, 0].Center.X, move_rects[0, 0].Center.Y);


            // Cell [0,2] marks a movable circle, [1,2] a fixed one.
            if (controls_movable)
                SpriteBatch.Draw(move, DPad_point_center, move_rects[0, 2], color(cO[16]), 0f, rect_origin, inputScale, SpriteEffects.None, 0f);
            else
                SpriteBatch.Draw(move, DPad_point_center, move_rects[1, 2], color(cO[16]), 0f, rect_origin, inputScale, SpriteEffects.None, 0f);
            if (cO[0] > 0)
            {
                if (cO[12] > 0)
                    SpriteBatch.Draw(move, DPad_point_center, move_rects[0, 0], color(cO[12]), 0f, DP_origin, inputScale, SpriteEffects.None, 0f);
                SpriteBatch.Draw(move, DPad_point_center, move_rects[0, 3], color(cO[0]), 0f, DP_origin, inputScale, SpriteEffects.None, 0f);
            }
            if (cO[1] > 0)
            {
                if (cO[13] > 0)
                    SpriteBatch.Draw(move, DPad_point_center, move_rects[0, 0], color(cO[13]), (float)Math.PI * 0.5f, DP_origin, inputScale, SpriteEffects.None, 0f);
                SpriteBatch.Draw(move, DPad_point_center, move_rects[0, 3], color(cO[1]), (float)Math.PI * 0.5f, DP_origin, inputScale, SpriteEffects.None, 0f);
            }
            if (cO[2] > 0)
            {
                if (cO[14] > 0)
                    SpriteBatch.Draw(move, DPad_point_center, move_rects[0, 0], color(cO[14]), (float)Math.PI, DP_origin, inputScale, SpriteEffects.None, 0f);
                SpriteBatch.Draw(move, DPad_point_center, move_rects[0, 3], color(cO[2]), (float)Math.PI, DP_origin, inputScale, SpriteEffects.None, 0f);
            }
            if (cO[3] > 0)
            {
                if (cO[15] > 0)
                    SpriteBatch.Draw(move, DPad_point_center, move_rects[0, 0], color(cO[15]), (float)Math.PI * 1.5f, DP_origin, inputScale, SpriteEffects.None, 0f);
                SpriteBatch.Draw(move, DPad_point_center, move_rects[0, 3], color(cO[3]), (float)Math.PI * 1.5f, DP_origin, inputScale, SpriteEffects.None, 0f);
            }

            if (controls_movable)
                SpriteBatch.Draw(move, JoyStick_point_center, move_rects[0, 2], color(cO[17]), 0f, rect_origin, inputScale, SpriteEffects.None, 0f);
            else
                SpriteBatch.Draw(move, JoyStick_point_center, move_rects[1, 2], color(cO[17]), 0f, rect_origin, inputScale, SpriteEffects.None, 0f);
            // Face buttons are drawn into their quadrant rectangles, so they are sized by r rather
            // than by a scale argument.
            if (cO[4] > 0)
            {
                if (cO[8] > 0)
                    SpriteBatch.Draw(move, DPadDests[2], move_rects[2, 0], color(cO[8]), 0f, Vector2.Zero, SpriteEffects.None, 0f);
                SpriteBatch.Draw(move, DPadDests[2], move_rects[2, 3], color(cO[4]), 0f, Vector2.Zero, SpriteEffects.None, 0f);
            }
            if (cO[5] > 0)
            {
                if (cO[9] > 0)
                    SpriteBatch.Draw(move, DPadDests[3], move_rects[3, 0], color(cO[9]), 0f, Vector2.Zero, SpriteEffects.None, 0f);
                SpriteBatch.Draw(move, DPadDests[3], move_rects[3, 3], color(cO[5]), 0f, Vector2.Zero, SpriteEffects.None, 0f);
            }
            if (cO[6] > 0)
            {
                if (cO[10] > 0)
                    SpriteBatch.Draw(move, DPadDests[8], move_rects[1, 0], color(cO[10]), 0f, Vector2.Zero, SpriteEffects.None, 0f);
                SpriteBatch.Draw(move, DPadDests[8], move_rects[1, 3], color(cO[6]), 0f, Vector2.Zero, SpriteEffects.None, 0f);
            }
           
            SpriteBatch.End();
        }


        /// <summary>
        /// Per-command repeat state: the counts of held frames, and which commands were held when
        /// repeat was queried in the current frame.
        /// </summary>
        static Dictionary<Command, int> command_repeats = new Dictionary<Command, int>();
        static Dictionary<Command, bool> command_repeats_press = new Dictionary<Command, bool>();


        /// <summary>
        /// Repeat period in frames: repeat returns true on the first held frame and then once every
        /// 15.
        /// </summary>
        static int repeat_timer = 15;


        /// <summary>
        /// Reloads content after a resume; see LoadContent for why control positions survive.
        /// </summary>
        public static void resume()
        {
            LoadContent();
        }


        /// <summary>
        /// The parameterless form passes false, and update(false) does nothing; only update(true)
        /// updates the mouse objects and then advances the input snapshots.
        /// </summary>
        public static void update()
        {
            update(false);
        }

        /// <summary>
        /// alias for update
        /// </summary>
        [Alias("seph_mouse_input_update", "update")]
        internal static void update(bool main)
        {
            if (main == true)
            {
                if (Globals.mouse != null)
                {
                    Globals.mouse.update();
                }
                Mouse.update();
                seph_mouse_input_update(main);
            }
        }
        /// <summary>
        /// alias for repeat_qm
        /// </summary>
        [Alias("seph_mouse_input_repeat_qm", "repeat_qm")]
        internal static bool repeat(Command constant)
        {
            return seph_mouse_input_repeat_qm(constant);
        }
        /// <summary>
        /// alias for trigger_qm
        /// </summary>
        [Alias("seph_mouse_input_trigger_qm", "trigger_qm")]
        internal static bool trigger(Command constant)
        {
            return seph_mouse_input_trigger_qm(constant);
        }


    }
}
