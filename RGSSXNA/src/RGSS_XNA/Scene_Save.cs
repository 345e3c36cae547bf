/*
 * Runs the save-file scene, starting the cursor at the last used slot under the save help text.
 * The _overwritten_ methods save to the cursor's index, then play the save sound and return on
 * success, or play the buzzer on failure.
 */
using GenericsPlus;

namespace RGSS_XNA {
	internal class Scene_Save : Scene_File {
		internal override string help_window_text { get{ return Vocab.SaveMessage;} }
		
		internal override int first_savefile_index { get{ return DataManager.last_savefile_index;} }
		
		internal void on_savefile_ok_overwritten_from_file_Yanfly_Ace_Save_Engine() {
			base.on_savefile_ok();
			if (DataManager.save_game(this.index)) {
				this.on_save_success();
			} else {
				Sound.play_buzzer();
			}
		}
		
		public void on_save_success_overwritten_from_file_Yanfly_Ace_Save_Engine() {
			Sound.play_save();
			this.return_scene();
		}

        [Overwrite]
        internal override void on_savefile_ok() {base.on_savefile_ok();}
        [Overwrite]
        internal override void on_save_success() {base.on_save_success();}

	}
}
