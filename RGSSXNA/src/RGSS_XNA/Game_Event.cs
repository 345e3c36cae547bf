/*
 * Runs one map event as a character. It picks the event's active page, applies that page's
 * graphic, movement and trigger settings, and starts or runs the page's command list according to
 * its trigger. refresh chooses the page by testing page conditions from the last page backwards,
 * and setup_page then applies or clears the settings, resets the starting flag and checks for
 * autorun. Each stopped frame, update_stop leads to update_self_movement, which adds horizontal or
 * vertical patrol notetags on top of the page's move type. Comment commands (codes 108 and 408) on
 * the active page are read as notes for patrol tags and for light definitions, which are parsed
 * into FyxLFX_data.
 */
using System;
using System.Linq;

using GenericsPlus;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Object = System.Object;
using IO  = System.IO;
using RPGX;

using RPGX.Undef_Scripts;

namespace RGSS_XNA
{
    public class Game_Event : Game_Character, IBinarizable
    {
        #region Members
        // Easy globals.
        public int trigger;
        /// <summary>
        /// Command list of the active page, or null with no page; empty treats a list of at most
        /// one command as nothing to run.
        /// </summary>
        public RList<RPG.EventCommand> list;
        /// <summary>
        /// Set by a successful start and reset by every setup_page, so a refresh clears a pending
        /// start unless autorun sets it again.
        /// </summary>
        public bool starting;

        // Unique datasets.
        public int map_id;
        /// <summary>
        /// Source event data: its pages drive page selection, and its id keys self switches and the
        /// interpreter.
        /// </summary>
        public RPG.Event @event;
        /// <summary>
        /// Once set, refresh selects no page, so the event loses its graphic, movement and
        /// commands.
        /// </summary>
        public bool erased;
        /// <summary>
        /// Non-null only while the page trigger is 4; update runs it every frame.
        /// </summary>
        public Game_Interpreter interpreter;
        /// <summary>
        /// Active page, or null when erased or when no page's conditions hold.
        /// </summary>
        public RPG.Event.Page page;

        // RPGX Additions.
        public string mouse_icon;
        public string mouse_text;
        public int[] mouse_position;
        #endregion
        #region Constants
        /// <summary>
        /// Group 1 decides a match in comment_qm: the light pattern captures the "&lt;lfx" opener,
        /// and the prelight pattern captures everything after "&lt;prelfx" up to the last '&gt;' as
        /// a preset name.
        /// </summary>
        private const string FFXLFX_Light_Rgxp    = "(<lfx[ ]*[=]?)";
        private const string FFXLFX_Prelight_Rgxp = "<prelfx[ ]*[=]?[ ]*(.*)>";
        #endregion
        #region Initialize
        public Game_Event() { }

        internal Game_Event(int map_id, RPG.Event eve)
        {
            this.map_id    = map_id;
            this.@event    = eve;
            this.id        = eve.id;
            this.moveto(eve.x,eve.y);
            this.refresh();
        }

        /// <summary>
        /// Clears the trigger, list and starting flag after the base members, so a new event has no
        /// commands until a page is set up.
        /// </summary>
        internal override void init_public_members()
        {
            base.init_public_members();
            this.trigger  = 0;
            this.list     = null;
            this.starting = false;
        }

        /// <summary>
        /// move_type 0 matches no case in the self-movement switch, so the event stays still until
        /// a page sets a move type.
        /// </summary>
        internal override void init_private_members()
        {
            base.init_private_members();
            this.move_type = 0;
            this.erased    = false;
            this.page      = null;
        }
        #endregion
        #region Collision
        /// <summary>
        /// Besides the base character checks, a normal-priority event also counts the player's tile
        /// as blocked.
        /// </summary>
        internal override bool collide_with_characters(int x, int y)
        {
            return (base.collide_with_characters(x, y) || 
                    this.collide_with_player_characters(x, y));
        }

        internal bool collide_with_player_characters(int x, int y)
        {
            return (this.normal_priority && 
                Globals.game_player.collide(x, y));
        }
        #endregion
        #region Lock
        /// <summary>
        /// The guard keeps a second lock from replacing the saved direction with the player-facing
        /// one, so unlock still restores the facing the event had before the first lock.
        /// </summary>
        public void @lock()
        {
            if (!this.locked)
            {
                this.prelock_direction = this.direction;
                this.turn_toward_player();
                this.locked = true;
            }
        }

        /// <summary>
        /// Restores the direction saved by the first lock; does nothing if the event is not locked.
        /// </summary>
        public void unlock()
        {
            if (this.locked)
            {
                this.locked = false;
                this.set_direction(this.prelock_direction);
            }
        }
        #endregion
        #region Updates
        #region Stop
        /// <summary>
        /// Self movement is skipped while a forced move route runs, so the forced route is not
        /// mixed with the page's own movement.
        /// </summary>
        internal override void update_stop()
        {
            base.update_stop();
            if (!this.move_route_forcing)
                this.update_self_movement();
        }

        /// <summary>
        /// Base self movement, which update_self_movement runs first. It acts only near the screen
        /// and once stop_count exceeds the threshold; type 1 is random, type 2 is toward the
        /// player, type 3 is the custom route, and any other type does nothing.
        /// </summary>
        public void yami_patrol_event_update_self_movement()
        {
            if (this.near_the_screen())
            {
                if (this.stop_count > this.stop_count_threshold)
                {
                    switch (this.move_type)
                    {
                        case 1:
                            this.move_type_random();
                            break;
                        case 2:
                            this.move_type_toward_player();
                            break;
                        case 3:
                            this.move_type_custom();
                            break;
                    }
                }
            }
        }

        internal bool near_the_screen()
        {
            return this.near_the_screen(12, 8);
        }
        internal bool near_the_screen(int dx)
        {
            return this.near_the_screen(dx, 8);
        }
        /// <summary>
        /// Measures the event's position against half the screen size in 32-pixel tiles (a width of
        /// 640 gives 10) and requires it to lie within ±dx and ±dy, bounds included; the defaults
        /// are 12 and 8.
        /// </summary>
        internal bool near_the_screen(int dx, int dy)
        {
            float x = Globals.game_map.adjust_x(this.real_x) - 
                Graphics.width  / 2 / 32;
            float y = Globals.game_map.adjust_y(this.real_y) - 
                Graphics.height / 2 / 32;
            return x >= -dx && x <= dx && y >= -dy && y <= dy;
        }

        /// <summary>
        /// Waiting period before self movement: 30 × (5 − move_frequency). Frequency 3 gives 60,
        /// and frequency 5 gives 0, so any positive stop_count passes.
        /// </summary>
        internal int stop_count_threshold
        {
            get { return 30 * (5 - this.move_frequency); }
        }

        /// <summary>
        /// Of the six outcomes, two take a random step, three step forward, and one resets
        /// stop_count so the event waits a full threshold again.
        /// </summary>
        public void move_type_random()
        {
            switch (GM.rand(6))
            {
                case 0:
                case 1:
                    this.move_random();
                    break;
                case 2:
                case 3:
                case 4:
                    this.move_forward();
                    break;
                case 5:
                    this.stop_count = 0;
                    break;
            }
        }

        /// <summary>
        /// Within range, four of six outcomes step toward the player, one steps randomly and one
        /// steps forward; out of range the step is always random.
        /// </summary>
        public void move_type_toward_player()
        {
            if (this.near_the_player)
            {
                switch (GM.rand(6))
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        this.move_toward_player();
                        break;
                    case 4:
                        this.move_random();
                        break;
                    case 5:
                        this.move_forward();
                        break;
                }
            }
            else
            {
                this.move_random();
            }
        }

        /// <summary>
        /// Manhattan distance below 20 tiles: for example, 12 across plus 7 down is 19, which is
        /// near, while 12 plus 8 is not.
        /// </summary>
        internal bool near_the_player
        {
            get { return (this.distance_x_from(Globals.game_player.x).abs() + 
                          this.distance_y_from(Globals.game_player.y).abs()) < 20; }
        }

        public void move_type_custom()
        {
            this.update_routine_move();
        }
        #endregion

        public void clear_starting_flag()
        {
            this.starting = false;
        }

        internal bool empty
        {
            get { return (this.list == null || !(this.list.Count > 1)); }
        }

        internal bool trigger_in(params int[] triggers)
        {
            return triggers.Contains(this.trigger);
        }

        /// <summary>
        /// The Alias attribute ties this method to pellatro_mouse_game_event_start, which it calls
        /// after notifying the player. An empty list skips both the notification and the flag.
        /// </summary>
        [Alias("pellatro_mouse_game_event_start","start")]
        internal void start()
        {
            if (!this.empty)
                Globals.game_player.start_event(this.id);
            this.pellatro_mouse_game_event_start();
        }

        /// <summary>
        /// Only triggers 0 to 2 turn the event toward the player; autorun (3) and trigger 4 events
        /// keep their facing.
        /// </summary>
        public void pellatro_mouse_game_event_start()
        {
            if (this.empty) return;
            this.starting = true;
            if (this.trigger_in(new int[] {0,1,2})) this.@lock();
        }

        /// <summary>
        /// Setting erased before refresh makes the page search return no page, which clears all
        /// page settings.
        /// </summary>
        public void erase()
        {
            this.erased = true;
            this.refresh();
        }

        #region Refresh
        /// <summary>
        /// After the page refresh, lights are rebuilt only while an FFXLFX scene exists, so a
        /// change of page can change the event's light.
        /// </summary>
        [Alias("refresh_ffxlfx_refresh","refresh")]
        internal void refresh()
        { 
            this.refresh_ffxlfx_refresh();
            if (FFXLFX.scene != null) FFXLFX.scene.refresh_ffxlfx_lights();
        }

        /// <summary>
        /// setup_page runs when the page changes and also every time the result is null. An erased
        /// event therefore clears its settings on each refresh, even if it had no page already.
        /// </summary>
        public void refresh_ffxlfx_refresh()
        {
            RPG.Event.Page new_page = (this.erased) ? 
                null : this.find_proper_page();
            if (new_page == null || new_page != this.page)
                this.setup_page(new_page);
        }

        /// <summary>
        /// Searches the pages in reverse, so the highest-numbered page whose conditions hold wins
        /// over earlier pages.
        /// </summary>
        internal RPG.Event.Page find_proper_page()
        {
            return this.@event.pages.reverse.Find(
              delegate(RPG.Event.Page page) {
                return this.conditions_met(page);
              }
            );
        }

        /// <summary>
        /// Every enabled condition must hold and disabled ones are ignored, so a page with none
        /// enabled always matches. The variable must be at least the stored value (for example, 5
        /// passes against 5 and 4 fails). The self switch is keyed by map id, event id and letter.
        /// </summary>
        internal bool conditions_met(RPG.Event.Page page)
        {
            RPG.Event.Page.Condition c = page.condition;
            if(c.switch1_valid && !Globals.game_switches[c.switch1_id]) return false;
            if(c.switch2_valid && !Globals.game_switches[c.switch2_id]) return false;
            if(c.variable_valid && Globals.game_variables[c.variable_id] < c.variable_value)
                return false;
            if(c.self_switch_valid) {
                SelfSwitchKey key = new SelfSwitchKey(this.map_id, this.@event.id, c.self_switch_ch);
                if(!Globals.game_self_switches[key]) return false;
            }
            if (c.item_valid) {
                RPG.BaseItem item = Globals.data_items[c.item_id];
                if(!Globals.game_party.has_item(item)) return false;
            }
            if(c.actor_valid) {
                Game_Actor actor = Globals.game_actors[c.actor_id];
                if(!Globals.game_party.members.Contains(actor))return false;
            }
            return true;
        }

        /// <summary>
        /// Applies or clears settings, then updates bush depth, then drops any pending start before
        /// checking autorun, so a trigger 3 page starts again right away.
        /// </summary>
        public void setup_page(RPG.Event.Page new_page)
        {
            this.page = new_page;
            if (this.page != null)
                this.setup_page_settings();
            else
                this.clear_page_settings();
            this.update_bush_depth();
            this.clear_starting_flag();
            this.check_event_trigger_auto();
        }

        /// <summary>
        /// With trigger -1, neither touch nor autorun can start the event, and through = true lets
        /// other characters pass over its tile.
        /// </summary>
        public void pellatro_mouse_game_event_clear_page_settings()
        {
            this.tile_id       = 0;
            this.character_name  = "";
            this.character_index = 0;
            this.move_type     = 0;
            this.through       = true;
            this.trigger       = -1;
            this.list          = null;
            this.interpreter   = null;
        }

        /// <summary>
        /// Resets the mouse fields after the aliased clear; a fresh {0,0} array is made each time.
        /// </summary>
        [Alias("pellatro_mouse_game_event_clear_page_settings","clear_page_settings")]
        internal void clear_page_settings()
        {
            this.pellatro_mouse_game_event_clear_page_settings();
            this.mouse_icon     = null;
            this.mouse_text     = null;
            this.mouse_position = new int[2] {0,0};
        }

        /// <summary>
        /// The Alias attribute links this method to pellatro_mouse_game_event_setup_page_settings.
        /// The mouse fields are read from the page after page.build_stats runs.
        /// </summary>
        [Alias("pellatro_mouse_game_event_setup_page_settings","setup_page_settings")]
        internal void setup_page_settings()
        {
            this.pellatro_mouse_game_event_setup_page_settings();
            this.page.build_stats();
            this.mouse_icon     = this.page.mouse_icon;
            this.mouse_text     = this.page.mouse_text;
            this.mouse_position = this.page.mouse_position;
        }

        /// <summary>
        /// Direction and pattern are taken from the page only when they differ from the stored
        /// originals, so a page change that keeps the same values does not undo turns made in play.
        /// The move route restarts at index 0 with forcing cleared, and trigger 4 always gets a new
        /// interpreter.
        /// </summary>
        public void pellatro_mouse_game_event_setup_page_settings()
        {
            this.tile_id        = this.page.graphic.tile_id;
            this.character_name = this.page.graphic.character_name;
            this.character_index= this.page.graphic.character_index;
            if (this.original_direction != this.page.graphic.direction)
            {
                this.direction = this.page.graphic.direction;
                this.original_direction = this.direction;
                this.prelock_direction = 0;
            }
            if (this.original_pattern != this.page.graphic.pattern)
            {
                this.pattern = this.page.graphic.pattern;
                this.original_pattern = this.pattern;
            }
            this.move_type        = this.page.move_type;
            this.move_speed       = this.page.move_speed;
            this.move_frequency   = this.page.move_frequency;
            this.move_route       = this.page.move_route;
            this.move_route_index = 0;
            this.move_route_forcing = false;
            this.walk_anime        = this.page.walk_anime;
            this.step_anime        = this.page.step_anime;
            this.direction_fix     = this.page.direction_fix;
            this.through           = this.page.through;
            this.priority_type     = this.page.priority_type;
            this.trigger           = this.page.trigger;
            this.list              = this.page.list;
            this.interpreter       = (this.trigger == 4) ? 
                new Game_Interpreter() : null;
        }
        #endregion
        /// <summary>
        /// Touch starts are ignored while the map interpreter runs; they need trigger 2, the player
        /// on the given tile, no jump and normal priority.
        /// </summary>
        internal override void check_event_trigger_touch(int x, int y)
        {
            if (Globals.game_map.interpreter.running) return;
            if (this.trigger == 2 && Globals.game_player.pos(x, y))
            {
                if (!this.jumping && this.normal_priority)
                {
                    this.start();
                }
            }
        }

        /// <summary>
        /// Called from setup_page and from every update, so a trigger 3 event keeps restarting
        /// while its page stays active.
        /// </summary>
        public void check_event_trigger_auto()
        {
            if (this.trigger == 3)
            {
                this.start();
            }
        }

        /// <summary>
        /// For trigger 4, an interpreter that has stopped is loaded with the page list again and
        /// updated in the same frame, so the list repeats for as long as the page is active.
        /// </summary>
        internal override void update()
        {
            base.update();
            this.check_event_trigger_auto();
            if (this.interpreter == null) return;
            if (!this.interpreter.running)
                this.interpreter.setup(list, @event.id, false);
            this.interpreter.update();
        }
        #endregion
        #region Movement
        internal int move_type { get; set; }
        #endregion
        #region Binary Serialization
        /// <summary>
        /// The field order here must match binary_read exactly, with the base class data written
        /// first.
        /// </summary>
        public override void binary_write(IO.BinaryWriter bw)
        {
            base.binary_write(bw);
            bw.Write      (this.trigger    );
            bw.Write      (this.list       );
            bw.Write      (this.starting   );
            bw.Write      (this.map_id     );
            bw.Write      (this.@event     );
            bw.Write      (this.erased     );
            bw.Write      (this.interpreter);
            bw.Write      (this.page       );
        }

        /// <summary>
        /// Reads the fields in the same order binary_write used; any change to one method must be
        /// made in the other.
        /// </summary>
        public override void binary_read(IO.BinaryReader br)
        {
            base.binary_read(br);
            this.trigger     = br.ReadInt32();
            this.list        = br.Read<RList<RPG.EventCommand>>();
            this.starting    = br.ReadBoolean();
            this.map_id      = br.ReadInt32();
            this.@event      = br.Read<RPG.Event>();
            this.erased      = br.ReadBoolean();
            this.interpreter = br.Read<Game_Interpreter>();
            this.page        = br.Read<RPG.Event.Page>();
        }
        #endregion
        #region Notetagging
        /// <summary>
        /// Collects the first parameter of each comment command (codes 108 and 408) on the active
        /// page. With no page the list is empty, and any exception during the scan also gives an
        /// empty list.
        /// </summary>
        internal RList<string> note()
        {
            try
            {
                RList<string> data = new RList<string>();
                if (this.page != null)
                    this.page.list.each(
                    delegate(RPG.EventCommand item)
                    {
                        if (item == null) return;
                        if (item.code != 108 && item.code != 408) return;
                        data.push((string)item.parameters[0]);
                    });
                return data;
            }
            catch { return new RList<string>(); }
        }

        /// <summary>
        /// The notes are rebuilt on every read and must contain a line exactly equal to the tag.
        /// </summary>
        internal bool patrol_hor
        {
            get { return this.note().Contains("<patrol hor>"); }
        }

        internal bool patrol_ver
        {
            get { return this.note().Contains("<patrol ver>"); }
        }

        #region Notetags
        /// <summary>
        /// Runs the base movement first, then adds a patrol step if stop_count is still above the
        /// threshold. Horizontal patrol faces 6 or 4, picking one at random if neither. If facing 6
        /// is blocked it turns to 4, and if 4 is then blocked it turns back to 6 before moving
        /// forward. Vertical patrol does the same with 8 and 2.
        /// </summary>
        [Alias("yami_patrol_event_update_self_movement", "update_self_movement")]
        internal void update_self_movement()
        {
            this.yami_patrol_event_update_self_movement();
            if(this.stop_count > this.stop_count_threshold)
            {
                if(this.patrol_hor)
                {
                    if(!new int[] {6,4}.Contains(this.direction))
                        this.set_direction(new int[] {6,4}.sample());
                    if (this.direction == 6 && !this.passable(x, y, 6))
                        this.set_direction(4);
                    if (this.direction == 4 && !this.passable(x, y, 4))
                        this.set_direction(6);
                    this.move_forward();
                }
                else if (this.patrol_ver)
                {
                    if (!new int[] { 8, 2 }.Contains(this.direction))
                        this.set_direction(new int[] { 8, 2 }.sample());
                    if (this.direction == 8 && !this.passable(x, y, 8))
                        this.set_direction(2);
                    if (this.direction == 2 && !this.passable(x, y, 2))
                        this.set_direction(8);
                    this.move_forward();
                }
            }
        }

        /// <summary>
        /// int.MinValue marks an argument as not given. The default range is the smaller of the
        /// screen size and the map size × 256, in tiles, minus 5. For example, width 640 on a
        /// 20-tile map gives min(640, 5120) / 32 − 5 = 15.
        /// </summary>
        [Overwrite]
        internal bool near_the_screen_qm_overwritten_from_file_Yanfly_s_Core_Engine(int dx=int.MinValue, int dy=int.MinValue)
        {
            if(dx == int.MinValue)
                dx = new int[] { 
                    Graphics.width,
                    Globals.game_map.width * 256 }.min() / 32 - 5;
            if(dy == int.MinValue)
                dy = new int[] {
                    Graphics.height,
                    Globals.game_map.height * 256 }.min() / 32 - 5;
            
            float x = Globals.game_map.adjust_x(this.real_x) - 
                Graphics.width  / 2 / 32;
            float y = Globals.game_map.adjust_y(this.real_y) - 
                Graphics.height / 2 / 32;
            return x >= -dx && x <= dx && y >= -dy && y <= dy;
        }

        /// <summary>
        /// Returns the empty string when there is no source event.
        /// </summary>
        internal string name()
        {
            if(this.@event != null) return this.@event.name;
            return "";
        }

        /// <summary>
        /// Scans the active page's comment commands in order and stops at the first one where group
        /// 1 of txt captured. It returns true, or the captured text when ret is set. It returns
        /// false with no page or no hit.
        /// </summary>
        internal sDynamic comment_qm(string txt, bool ret=false)
        {
            if(this.page == null) return false;
            foreach (var item in this.page.list)
            {
                if (new int[] {108,408}.Contains(item.code))
                {
                    string note = (string)item.parameters[0];
                    var match = note.Match(txt);
                    if(ret && match.Groups[1].Captures.Count > 0)
                        return match.Groups[1].Captures[0].Value;
                    if (match.Groups[1].Captures.Count > 0) return true;
                }
            }
            return false;
        }

        internal bool light_qm()
        {
            return this.comment_qm(FFXLFX_Light_Rgxp);
        }

        internal bool prelight_qm()
        {
            return this.comment_qm(FFXLFX_Prelight_Rgxp);
        }

        /// <summary>
        /// A "&lt;lfx" comment makes the light be parsed from the gathered comment text; otherwise
        /// a "&lt;prelfx name&gt;" comment looks the name up in the presets. An unset fadein
        /// becomes false; the result is null if neither comment is present.
        /// </summary>
        internal override FyxLFX_data light_cache
        {
            get
            {
                string block;
                FyxLFX_data result = null;
                if (this.light_qm())
                {
                    block  = this.comment_block(FFXLFX_Prelight_Rgxp, ">");
                    result = this.parse_lfx(block);
                }
                else if (this.prelight_qm())
                {
                    string light = (string)this.comment_qm(FFXLFX_Prelight_Rgxp, true);
                    result = FFXLFX.Presets[light];
                }
                if (result != null && result.fadein == null)
                    result.fadein = false;
                return result;
            }
        }

        /// <summary>
        /// Joins the active page's comment lines with no separator, starting from its first comment
        /// and stopping after the first line that matches txt2. For example, "&lt;lfx fn=a;"
        /// followed by "op=200&gt;" gives "&lt;lfx fn=a;op=200&gt;". The seeded "" entry makes the
        /// result "" when there are no comments.
        /// </summary>
        internal string comment_block(string txt1, string txt2)
        {
            RList<string> result = new RList<string>() { "" };
            bool broken = false;
            if (this.page == null) return result[0];
            foreach (var item in this.page.list)
            {
                if (new int[] {108,408}.Contains(item.code))
                {
                    string note = (string)item.parameters[0];
                    var match1 = note.Matches(txt1);
                    var match2 = note.Matches(txt2);
                    if (match2) broken = true;

                    result.Add(note);
                    if (broken) break;
                }
            }
            return result.join("");
        }

        /// <summary>
        /// Splits the text on ';' and tests each piece against the key patterns in order, so the
        /// first match wins. fa is tried before a, and zx and zy before z. Pieces that match
        /// nothing are ignored, and numbers too large for int make int.Parse throw.
        /// </summary>
        internal FyxLFX_data parse_lfx(string txt="")
        {
            FyxLFX_data result = new FyxLFX_data();
            string[] split = txt.Split(';');
            string[] match = new string[0];

            foreach (var item in split)
            {
                if (item.Matches("fn[ ]*[=]?[ ]*(.*)", out match))
                    result.filename = match[1].gsub(">", "");
                else if (item.Matches(@"fa[ ]*[=]?[ ]*(\d+)[>]?", out match))
                    result.fadein = (int.Parse(match[1]) == 1);
                else if (item.Matches(@"fl[ ]*[=]?[ ]*\[[ ]*(\d+)[ ]*,[ ]*(\d+)\][>]?", out match))
                    result.flicker = new int[] { int.Parse(match[1]),
                                                 int.Parse(match[2]) };
                else if (item.Matches(@"zx[ ]*[=]?[ ]*(\d+)[>]?", out match))
                    result.zx = int.Parse(match[1]);
                else if (item.Matches(@"zy[ ]*[=]?[ ]*(\d+)[>]?", out match))
                    result.zy = int.Parse(match[1]);
                else if (item.Matches(@"z[ ]*[=]?[ ]*(0|1)[>]?", out match))
                    result.z = (int.Parse(match[1]) == 1);
                else if (item.Matches(@"a[ ]*[=]?[ ]*(0|1)[>]?", out match))
                    result.@switch = (int.Parse(match[1]) == 1);
                else if (item.Matches(@"bl[ ]*[=]?[ ]*(0|1|2)[>]?", out match))
                    result.blend = int.Parse(match[1]);
                else if (item.Matches(@"op[ ]*[=]?[ ]*(\d+)[>]?", out match))
                    result.opacity = int.Parse(match[1]);
                else if (item.Matches(@"cl[ ]*[=]?[ ]*\[[ ]*(\d+)[ ]*,[ ]*(\d+)[ ]*,[ ]*(\d+)[ ]*[,]?[ ]*(\d+)?\][>]?",out match))
                {
                    // Alpha defaults to 255 unless a fourth number is given: "cl=[255,128,0]"
                    // gives {255,128,0,255}, and "cl=[10,20,30,40]" gives alpha 40.
                    result.color = new int[] { int.Parse(match[1]), int.Parse(match[2]),
                                            int.Parse(match[3]), 255 };
                    if (match[4] != null) result.color[3] = int.Parse(match[4]);
                }
                else if (item.Matches(@"os[ ]*[=]?[ ]*\[[ ]*([-]?\d+)[ ]*,[ ]*([-]?\d+)\][>]?", out match))
                    result.offset = new int[] { int.Parse(match[1]), int.Parse(match[2]) };
                else if (item.Matches(@"w[ ]*[=]?[ ]*\[[ ]*(\d+)[ ]*,[ ]*(\d+)[ ]*,[ ]*(\d+)[ ]*[,]?[ ]*(\d+)?\][>]?", out match))
                {
                    result.wave = new int[] { int.Parse(match[1]), int.Parse(match[2]),
                                           int.Parse(match[3]), 255 };
                    if (match[4] != null) result.wave[3] = int.Parse(match[4]);
                }
            }
                                                 
            return result;
        }
        #endregion
        #endregion
    }
}
