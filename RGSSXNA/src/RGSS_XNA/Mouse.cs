/*
 * Tracks mouse buttons as per-button frame counters and answers trigger, repeat and map-tile
 * queries from them. update must run once per frame: it moves state into oldState, builds a fresh
 * MouseState, copies its coordinates into pos and steps every counter in triggers. The sprite,
 * window and scene code read pos, trigger and grid after that step, and current_target records
 * which object the mouse is over.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GenericsPlus;

namespace RGSS_XNA
{
/// <summary>
/// This is class mostly acts as a Singleton - don't try to instance it, it doesn't use all the required pieces.
/// </summary>
static class Mouse
    {
        //for memoizing momentarily...
        public static object _pressed_target = null;
        /// <summary>
        /// Both positions start at (-20, -20), which lies above and to the left of the screen.
        /// </summary>
        public static System.Nullable<Point> _pressed_pos = new Point(-20, -20);
        public static object _current_target = null;
        
        static int hovering_object_timer = 0;

        static int _pressed_target_timer = 0;


		public static System.Nullable<Point> pos = new Point (-20, -20);
        static MouseState state;
		static MouseState oldState;
		/// <summary>
		/// Each entry is {counter, button id}, where GAKScall reads id 1 as left, 2 as right and 4
		/// as middle. trigger(0) and repeat(0) index this array, so index 0 is the left button.
		/// </summary>
		public static int[][] triggers = new int[][]{
			new int[]{0, 1},
			new int[]{0, 2},
			new int[]{0, 4}
		};

		/// <summary>
		/// Maps a triggers index to the input Command it stands for; Input_Triggers_to_Mouse holds
		/// the same pairs reversed.
		/// </summary>
		public static Dictionary<int, Command> Mouse_to_Input_Triggers = new Dictionary<int, Command> () {
			{0, Command.C},
			{1, Command.B},
			{2, Command.A}
		};
		public static Dictionary<Command, int> Input_Triggers_to_Mouse = new Dictionary<Command, int> () {
			{Command.C, 0},
			{Command.B, 1},
			{Command.A, 2}
		};
		
		
		public static bool sys_cursor_visible = false;

        //the window or control that the mouse is over.
        //used to keep window classes "focused" and minimize clumsy logic.
        public static Window current_window
        {
            get
            {
                if (_current_target is Window) return _current_target as Window;
                else return null;
            }
            set { current_target = value; }
        }

        public static object current_target
        {
            get { return _current_target; }
            // Every assignment, including one made through current_window, resets
            // hovering_object_timer to 6.
            set
            {
                _current_target = value;
                hovering_object_timer = 6;
            }
        }

		public static void update() { 
            oldState = state;
			state = new MouseState(-20, //x
                                    -20, //y
									0, //scroll wheel value
									ButtonState.Released, //left button
									ButtonState.Released, //middle button
									ButtonState.Released, //right button
									ButtonState.Released, //xbutton1
									ButtonState.Released  //xbutton2
								  );
            pos = new Point(state.X, state.Y);
			foreach (var buttons in triggers) {
				int trigger_state = GAKScall(buttons[1]);
				if (new int[]{0, 1}.Contains(trigger_state)) {
					// A released button's positive count flips negative for one frame and then
					// settles to 0. For example, a button held 4 frames reads -4 on the first
					// frame after release and 0 on the next.
					buttons [0] = buttons [0] > 0 ? buttons [0] * -1 : 0;
				} else {
					// A pressed button counts up from 1, so the count is 1 only on the first frame
					// it is held.
					buttons [0] = buttons [0] > 0 ? buttons [0] + 1 : 1;
				}
			}
		}
		/// <summary>
		/// Returns 2 when the button with that id is pressed and 0 otherwise; any id other than 1,
		/// 2 or 4 returns 0.
		/// </summary>
		static int GAKScall(int p)
		{
			var id = p;
			switch (id){
			case 1:
				return state.LeftButton != ButtonState.Pressed ? 0 : 2;
			case 2:
				return state.RightButton != ButtonState.Pressed ? 0 : 2;
			case 4:
				return state.MiddleButton != ButtonState.Pressed ? 0 : 2;
			}
			return 0;
		}
        internal static bool trigger(int id = 0)
        {
            return triggers[id][0] == 1;
        }
        internal static bool repeat(int id = 0)
        {
            // True on frames 1, 6, 11 and so on of a hold, which gives one repeat every 5 frames
            // after the first press.
            return triggers[id][0] > 0 && triggers[id][0] % 5 == 1;
        }
		
		/// <summary>
		/// Converts pos to tile coordinates by adding the tilemap offset and integer-dividing by
		/// 32. For example, pos (100, 70) with offset (10, 0) gives (3, 2). Returns null when there
		/// is no position or the scene is not a map.
		/// </summary>
		internal static int[] grid {
			get {
				if (!pos.HasValue) { return null; }
                if (!(SceneManager.scene is Scene_Map)) { return null; }
                Spriteset_Map instance = (SceneManager.scene as Scene_Map).spriteset;
				int offset_x = instance.tilemap_offset()[0];
				int offset_y = instance.tilemap_offset()[1];
				int x = (pos.Value.X + offset_x) / 32;
				int y = (pos.Value.Y + offset_y) / 32;
				return new int[]{ x, y };	
			}
		}
		/// <summary>
		/// Applies the release step to every button, so held buttons go negative for one frame and
		/// all others go to 0.
		/// </summary>
		internal static void reset() {
			foreach (var buttons in triggers) {
				int trigger_state = 0;
				if (new int[]{0, 1}.Contains(trigger_state)) {
					buttons [0] = buttons [0] > 0 ? buttons [0] * -1 : 0;
				} else {
					buttons [0] = buttons [0] > 0 ? buttons [0] + 1 : 1;
				}
			}
		}
	}
}
