/*
 * Intro scene that shows a list of system images one after another, each for IBG.Delay frames,
 * with optional background music, and then moves on to the title screen or a new game.
 * create_background replaces the sprite and advances screen and shown. update counts time down and
 * chooses between the next image and leaving, and goto_title picks the next scene from the IBG
 * settings.
 */
namespace RGSS_XNA
{
	internal class IBG_PT:Scene_Base
	{
		private int time;
		private int screen;
		private int shown;
		private Sprite sprite;

		/// <summary>
		/// update compares shown with NumF to decide when the last image has been shown, while
		/// create_background indexes Flash by screen.
		/// </summary>
		public static class IBG
		{
			internal static string[] Flash = new string[]{"intro_1","intro_2","Telberia_Screen"};//put the name on array system files
			internal static int NumF = 3;//put the number of screen or change for any interger number
			internal static int Delay = 140;//delay of screen
			internal static bool Skip = false;//can skip?
			internal static bool MUS = true;//put music o intro ?
			internal static bool FAD = false;//transition FO and FI in scene change for this scene
			internal static string BGM = "The_Launch_byComposer";//music for this scene
			internal static Command Skip_Key = Command.C;//command for escape
		}

		public IBG_PT():base()
		{
			initialize();
		}
		
		internal void initialize()
		{
			time = IBG.Delay;
			screen = 0;
			shown = 0;
		}
		
		internal override void start()
		{
			base.start();
			create_background();
			if (IBG.MUS == true)
			{
                Sound.play_BGM("Audio/BGM/" + IBG.BGM, 100, 100);
			}
		}
		
		internal void create_background()
		{
			time = IBG.Delay;
			if (sprite != null)
			{
				sprite.dispose();
			}
			sprite = new Sprite(viewport);
			sprite.bitmap = Cache.system(IBG.Flash[screen]);
			center_sprite(sprite);
			screen++;
			shown++;
		}
		
		public void center_sprite(Sprite sprite)
		{
			sprite.ox = (int) (sprite.bitmap.width/2f);
			sprite.oy = (int) (sprite.bitmap.height/2f);
			sprite.x = Graphics.width/2;
			sprite.y = Graphics.height/2;
		}
		
		/// <summary>
		/// With Delay 140 and NumF 3: start shows image 0 (shown 1), time counts down from 140 to
		/// 0, then images 1 and 2 follow; when time reaches 0 with shown at 3, the scene leaves.
		/// </summary>
		internal override void update()
		{
			base.update();
			if (Input.press(IBG.Skip_Key))
			{
				goto_title();
			}
			
			if (shown == IBG.NumF && time == 0)
			{
				goto_title();
				return;
			}
			if (time == 0 && shown <= IBG.NumF)
			{
				create_background();
				return;
			}
			time--;
		}

		internal override void terminate()
		{
			dispose_background();
			base.terminate();
		}
		
		internal void dispose_background()
		{
			sprite.bitmap.dispose();
			sprite.dispose();
		}
		
		/// <summary>
		/// With Skip on and no save file, a new game starts straight on the map; in every other
		/// case the title screen follows. FAD adds fadeout_all before the switch.
		/// </summary>
		internal void goto_title()
		{
			if (IBG.Skip == true)
			{
                if (DataManager.save_file_exists)
                {
					if (IBG.FAD == true)
					{
						fadeout_all();
					}
					SceneManager.@goto(new Scene_Title());
				}
				else
				{
					DataManager.setup_new_game();
					if (IBG.FAD == true)
					{
						fadeout_all();
					}
					Globals.game_map.autoplay();
					SceneManager.@goto(new Scene_Map());
				}
			}
			else
			{
				bool tmp = DataManager.save_file_exists;
				if (IBG.FAD == true)
				{
					fadeout_all();
				}
				SceneManager.@goto(new Scene_Title());
			}
		}
	}
 
}
