using RPG;

namespace RGSS_XNA
{
	/// <summary>
	/// Temporary state that is never saved: the reserved common event, battle and menu scratch
	/// values.
	/// </summary>
	public class Game_Temp
	{
		int common_event_id;
		/// <summary>
		/// The skill or item being chosen in battle, whose scope the actor window follows.
		/// </summary>
		internal UsableItem battle_aid;
		internal bool continous_autobattle;
		/// <summary>
		/// True while the battle AI rates an action, so no popups are made.
		/// </summary>
		internal bool evaluating;
		/// <summary>
		/// Fade of the last transfer: 0 black, 1 white, 2 none.
		/// </summary>
		internal int fade_type;
		/// <summary>
		/// Category cursor and scroll of the item menu, kept while a sub-scene is open.
		/// </summary>
		internal int? scene_item_index, scene_item_oy;
		Bitmap _iconset;

		public Game_Temp() { }

		internal void reserve_common_event(int common_event_id) { this.common_event_id = common_event_id; }
		internal void clear_common_event() { common_event_id = 0; }
		internal bool common_event_reserved { get { return common_event_id > 0; } }
		internal CommonEvent reserved_common_event { get { return Globals.data_common_events[common_event_id]; } }
		/// <summary>
		/// Loaded on first use; a resume sets it again after the textures were dropped.
		/// </summary>
		internal Bitmap iconset
		{
			get { return _iconset ?? (_iconset = Cache.system("Iconset")); }
			set { _iconset = value; }
		}
	}
}
