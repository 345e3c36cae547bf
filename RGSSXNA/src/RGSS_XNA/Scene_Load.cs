/*
 * Load variant of the file scene: it supplies the load help text and starts the cursor on the
 * latest save. Its on_savefile_ok and on_load_success overrides defer to the file scene's
 * versions. The *_overwritten methods hold a direct load-by-index path.
 */
namespace RGSS_XNA
{
  using GenericsPlus;

  class Scene_Load : Scene_File
  {    
    #region properties
    internal override string help_window_text{ get { return Vocab.LoadMessage; } }
    internal override int first_savefile_index { get { return DataManager.latest_savefile_index; } }
    #endregion
    
    #region methods
    internal void on_savefile_ok_overwritten()
    {
      base.on_savefile_ok();
      if (DataManager.load_game(index))
        on_load_success();
      else
        Sound.play_buzzer();
    }
    
    internal void on_load_success_overwritten()
    {
      Sound.play_load();
      fadeout_all();
      Globals.game_system.on_after_load();
      SceneManager.@goto(new Scene_Map());
    }
    
    [Overwrite]
    internal override void on_savefile_ok()
    {
      base.on_savefile_ok();
    }
    
    [Overwrite]
    internal override void on_load_success()
    {
      base.on_load_success();
    }
    #endregion
  }
}
