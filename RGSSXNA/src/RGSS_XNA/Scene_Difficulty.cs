/*
 * Lets the player pick one of four difficulties. The selection window's four symbols each map to a
 * handler that stores 0 to 3 in game_system.norvetro_difficulty, plays the configured sound effect
 * and leaves the scene. Both windows are placed from the screen centre, with the name window 47
 * pixels above the selection window.
 */
using GenericsPlus;

namespace RGSS_XNA {
	class Scene_Difficulty: Scene_MenuBase {
		Window_DifficultySelection command_window;
		Window_DifficultyName	name_window;
		internal override void start()	{
			base.start();
			create_command_window();
			create_name_window();
		}
		internal void create_command_window()	{
			command_window = new Window_DifficultySelection();
			command_window.set_handler(":easy", command_easy);
			command_window.set_handler(":normal", command_normal);
			command_window.set_handler(":heroic", command_heroic);
			command_window.set_handler(":hard", command_hard);
			// Cancel is registered only while this switch is on. Without a ":cancel" handler
			// cancel_enabled is false, so the player must choose a difficulty to leave.
			if (Globals.game_switches[TODDDIFFICULTY.SWITCH])
			{
				command_window.set_handler(":cancel", return_scene);
			}
			command_window.x = (Graphics.width / 2)-170;
			command_window.y = (Graphics.height / 2) - 50;
		}
		internal void create_name_window()	{
			name_window = new Window_DifficultyName();
			name_window.x = (Graphics.width / 2)-170;
			name_window.y = (Graphics.height / 2) - 97;  
		}
		internal void command_easy()
		{
			Globals.game_system.norvetro_difficulty = 0;
			Sound.play_SE("Audio/SE/"+ TODDDIFFICULTY.SE, 100, 100);
			return_scene();
		}
		internal void command_normal()
		{
			Globals.game_system.norvetro_difficulty = 1;
			Sound.play_SE("Audio/SE/"+ TODDDIFFICULTY.SE, 100, 100);
			return_scene();
		}
		internal void command_heroic()
		{
			Globals.game_system.norvetro_difficulty = 2;
			Sound.play_SE("Audio/SE/"+ TODDDIFFICULTY.SE, 100, 100);
			return_scene();
		}
		internal void command_hard()
		{
			Globals.game_system.norvetro_difficulty = 3;
			Sound.play_SE("Audio/SE/"+ TODDDIFFICULTY.SE, 100, 100);
			return_scene();
		}
	}
}
