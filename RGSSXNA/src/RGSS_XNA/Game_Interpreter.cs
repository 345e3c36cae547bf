/*
 * Runs a list of event commands inside a Fiber, so commands that must wait can yield one frame and
 * carry on at the next update. setup clears the run state, records the current map and the owning
 * event, stores the list and creates the fiber. update resumes the fiber, and run executes
 * commands from index onward by looking up a public method named command_ plus the command code,
 * until list[index] yields null. The command methods share index, indent, the current params and
 * the branch dictionary: condition, choice and battle commands store a result at their indent, and
 * later branch commands at the same indent read it to decide whether to skip their nested block.
 * Script commands and script conditions call public methods of this class by name, such as the EC_
 * and EB_ methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GenericsPlus;
using RPG;

//============================================================================
// ** Game_Interpreter
//----------------------------------------------------------------------------
//  An interpreter for executing event commands.
//============================================================================

namespace RGSS_XNA
{

    /// <summary>
    /// Implements IBinarizable through binary_write and binary_read, which persist depth, map_id,
    /// event_id, index and the command list, but not branch, the fiber or lock_player.
    /// </summary>
    public class Game_Interpreter  : IBinarizable{   // : public Object
        
        // Static variables

        private const string platform = "MOBILE";

        //----------------------------------------------------
        // Inner Member classes
        //----------------------------------------------------

        // Variables
        private int dx = 0, dy = 0;

        /// <summary>
        /// Nesting level of common-event calls; command_117 builds each child interpreter with
        /// depth + 1.
        /// </summary>
        public int depth;
        
        /// <summary>
        /// Taken from the current map in setup; same_map compares it with the live map so that
        /// character lookups, self switches and erasing act on the map the list was started on.
        /// </summary>
        public int map_id; // Map ID
        /// <summary>
        /// Zero when no event owns the list, as with reserved common events; self-switch commands
        /// and command_214 then do nothing.
        /// </summary>
        public int event_id; // event ID

        /// <summary>
        /// Position of the current command. run adds 1 after each command, so commands that consume
        /// following entries or jump leave index on the last entry they handled rather than on the
        /// next one.
        /// </summary>
        public int index; // index
        
        /// <summary>
        /// run stops as soon as list[index] yields null, so the list has to end in a way that
        /// produces null there.
        /// </summary>
        public RList<EventCommand> list; // list of event commands

        /// <summary>
        /// Last result of a branching command per indent level: a bool from conditional branches
        /// and an int from choices and battles. Readers cast the stored value back, so each
        /// reader's cast has to match the type the writer stored.
        /// </summary>
        public SDictionary<int, object> branch; // branch data

        /// <summary>
        /// Indent of the command being executed, copied in execute_command; command_skip and every
        /// branch lookup key on it.
        /// </summary>
        private int indent; // Indent

        /// <summary>
        /// Non-null from setup until the list finishes; running reports this and update resumes it.
        /// </summary>
        private Fiber fiber; // Fiber

        // Params
        private object[] @params;

        //----------------------------------------------------
        // ** Game_Interpreter methods
        //----------------------------------------------------

        public Game_Interpreter() {
            initialize();
        }

        /// <summary>
        /// command_117 creates child interpreters through this constructor so they can carry a
        /// deeper depth.
        /// </summary>
        internal Game_Interpreter(int depth) {
            initialize(depth);
        }

        public void initialize() {
            initialize(0);
        }

        public void initialize(int depth) {
            this.depth = depth;

            check_overflow();
            // Resets all run state, so a newly built interpreter is not running until setup is
            // called.
            clear();
        }

        public void check_overflow() {
        }

        /// <summary>
        /// branch is replaced with a new empty dictionary, so results left by a previous list
        /// cannot be read by a new one.
        /// </summary>
        public void clear() {
            this.map_id = 0;

            this.event_id = 0;

            this.list = null;
            this.index = 0;

            this.branch = new SDictionary<int, object>();

            this.fiber = null;
        }

        /// <summary>
        /// Runs the wrapped setup and then stores lock_player. The flag is set after clear has run,
        /// so it stays as given until the next setup call.
        /// </summary>
        [Alias("pellatro_mouse_game_interpreter_setup", "setup")]
        internal void setup(RList<EventCommand> list, int event_id = 0, bool lock_player = false) {
            pellatro_mouse_game_interpreter_setup(list, event_id);
            this.lock_player = lock_player;
        }

        /// <summary>
        /// When true, run sets Globals.mouse.ignored for as long as the list executes.
        /// </summary>
        bool lock_player;

        /// <summary>
        /// The order matters: clear first, then record map, event and list, and only then create
        /// the fiber, because create_fiber does nothing while list is null. For example,
        /// setup(null) leaves fiber null, so running is false.
        /// </summary>
        public void pellatro_mouse_game_interpreter_setup(RList<EventCommand> list, int event_id = 0) {

            // Clear
            clear();
            map_id = Globals.game_map.map_id;
            this.event_id = event_id;
            this.list = list;
            create_fiber();
        }


        /// <summary>
        /// Only builds the fiber with run as its body; no command executes until update resumes it.
        /// </summary>
        public void create_fiber() {
            if(this.list != null) {
                this.fiber = new Fiber(run, "Interpreter");
            }
        }

        /// <summary>
        /// Fiber body. With lock_player set, mouse input is ignored while the commands run and is
        /// enabled again only after the wrapped run returns.
        /// </summary>
        [Alias("pellatro_mouse_game_interpreter_run", "run")]
        internal void run() {
            if(lock_player) Globals.mouse.ignored = true;
            pellatro_mouse_game_interpreter_run();
            if(lock_player) Globals.mouse.ignored = false;
        }

        /// <summary>
        /// Waits until any message that is still open has closed, then executes commands until
        /// list[index] is null. The yield after the loop keeps running true for one more update,
        /// and the next resume clears the fiber.
        /// </summary>
        public void pellatro_mouse_game_interpreter_run() {
            wait_for_message();
            while(list[index] != null) {
                execute_command();
                ++index;
            }

            Fiber.@yield();

            this.fiber = null;
        }

        /// <summary>
        /// True while a fiber exists, that is from setup of a non-null list until one update after
        /// its last command.
        /// </summary>
        internal bool running {
            get { return this.fiber != null; }
        }

        /// <summary>
        /// Meant to be called once per frame; each call resumes the fiber until its next
        /// Fiber.yield, so a command that yields N times spans N updates.
        /// </summary>
        public void update() {
            if(this.fiber != null) {
                this.fiber.resume();
            }
        }

        public void marshal_dump() {
        }

        public void marshal_load(object obj) {
        }

        /// <summary>
        /// Compares the map recorded at setup with the map now loaded.
        /// </summary>
        internal bool same_map {
		    get {
                return this.map_id == Globals.game_map.map_id;
            }
        }

        /// <summary>
        /// When a common event is reserved, starts its list with event_id 0, clears the reservation
        /// and returns true; otherwise returns false and changes nothing.
        /// </summary>
        internal bool setup_reserved_common_event() {

            if(Globals.game_temp.common_event_reserved) {
                setup(Globals.game_temp.reserved_common_event.list) ;
                Globals.game_temp.clear_common_event();
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// A param of 0 yields every party member; any other value yields the actor with that ID,
        /// and only when game_actors returns non-null for it.
        /// </summary>
        internal IEnumerable<Game_Actor> iterate_actor_id(int param) {
            if(param == 0) {
                foreach(var actor in Globals.game_party.members) {
                    yield return actor as Game_Actor;
                }
            } else {
                var actor = Globals.game_actors[param];
                if(actor != null) { yield return actor; }
            }
        }

        /// <summary>
        /// param1 0 takes param2 as the actor ID itself; any other value reads the ID from variable
        /// param2. Example: (1, 5) with variable 5 holding 3 yields actor 3, and if variable 5
        /// holds 0 it yields the whole party.
        /// </summary>
        internal IEnumerable<Game_Actor> iterate_actor_var(int param1, int param2) {
            if(param1 == 0) {
                foreach(var actor in iterate_actor_id(param2)) {
                    yield return actor;
                }
            } else {
                foreach(var actor in iterate_actor_id(Globals.game_variables[param2])) {
                    yield return actor;
                }
            }
        }

        /// <summary>
        /// -1 yields every party member; any other value yields only the member at that party
        /// index, when the cast to Game_Actor succeeds.
        /// </summary>
        internal IEnumerable<Game_Actor> iterate_actor_index(int param) {
            if(param == -1) {
                foreach(var actor in Globals.game_party.members) {
                    yield return actor as Game_Actor;
                }
            } else {
                var actor = Globals.game_party.members[param] as Game_Actor;
                if(actor != null) { yield return actor; }
            }
        }

        /// <summary>
        /// -1 yields every troop member; any other value yields the enemy at that troop index, when
        /// the cast to Game_Enemy succeeds.
        /// </summary>
        internal IEnumerable<Game_Enemy> iterate_enemy_index(int param) {
            if(param == -1) {
                foreach(var troopmember in Globals.game_troop.members) {
                    yield return troopmember as Game_Enemy;
                }
            } else {
                var troopmember = Globals.game_troop.members[param] as Game_Enemy;
                if(troopmember != null) { yield return troopmember; }
            }
        }

        /// <summary>
        /// Yields nothing outside battle. In battle, param1 0 selects enemies by troop index and
        /// any other value selects actors by party index, with -1 meaning all in both cases.
        /// </summary>
        internal IEnumerable<Game_Battler> iterate_battler(int param1, int param2) {
            if(Globals.game_party.in_battle) {
                if(param1 == 0) {
                    foreach(var enemy in iterate_enemy_index(param2)) {
                        yield return enemy;
                    }
                } else {
                    foreach(var actor in iterate_actor_index(param2)) {
                        yield return actor;
                    }
                }
            }
        }
        
        /// <summary>
        /// The troop's screen in battle and the map's screen otherwise, so fade, tone, flash,
        /// shake, picture and weather commands act on whichever scene is active.
        /// </summary>
        internal Game_Screen screen {
            get {
                if(Globals.game_party.in_battle)
                    return Globals.game_troop.screen;
                else
                    return Globals.game_map.screen;
            }
        }

        /// <summary>
        /// Dispatches by reflection: code 201 calls the public method command_201. Entries whose
        /// code has no such public method in this class, such as 401 text lines, do nothing here.
        /// Every command method must take no arguments, because Invoke passes null.
        /// </summary>
        public void execute_command() {
            var command = list[index];

            // Set up params and indent
            @params = command.parameters;
            list.ConvertAll(a => a.indent);
            // Stored before dispatch so that command_skip and the branch reads inside the command
            // see the current command's indent.
            indent = command.indent;

            // GetMethod without binding flags finds only public methods, so a command_ method that
            // is not public is never dispatched.
            MethodInfo method = GetType().GetMethod("command_" + command.code);
            if(method != null) {
                method.Invoke(this, null);
            }
        }

        /// <summary>
        /// Moves index forward over every following entry indented deeper than the current command
        /// and stops on the last of them, so run's increment lands on the next entry at this indent
        /// or shallower. Example: a branch at indent 1 followed by entries at indents 2, 2 and 1
        /// stops on the second indent-2 entry.
        /// </summary>
        public void command_skip() {
            while(list[index + 1].indent > indent) {
                index += 1;
            }
        }

        /// <summary>
        /// Code of the entry after index; the commands that take follow-up lines use it to decide
        /// whether to consume more entries.
        /// </summary>
        internal int next_event_code {
            get {
                return list[index + 1].code;
            }
        }

        /// <summary>
        /// Always null in battle. A negative param means the player. 0 means this interpreter's own
        /// event and a positive value that event ID; both resolve only while the interpreter is on
        /// its setup map and the event exists there.
        /// </summary>
        internal Game_Character get_character(int param) {
            if(Globals.game_party.in_battle) {
                return null;
            } else if(param < 0) {
                return Globals.game_player;
            }

            var events = same_map ? Globals.game_map.events : null;
            if(events == null) return null;
            Game_Event found;
            return events.TryGetValue(param > 0 ? param : event_id, out found) ? found : null;
        }

        /// <summary>
        /// operand_type 0 uses operand as a constant, any other value reads variable operand;
        /// operation 0 keeps the sign and any other value negates. Example: (1, 1, 7) with variable
        /// 7 holding 50 gives -50.
        /// </summary>
        internal int operate_value(int operation, int operand_type, int operand) {
            var value = operand_type == 0 ? operand
                : Globals.game_variables[operand];
            return operation == 0 ? value : (-value);
        }

        /// <summary>
        /// Yields once per loop pass, so duration counts updates; 0 or a negative duration returns
        /// at once.
        /// </summary>
        public void wait(int duration) {
            for(int i = 0; i < duration; i++) {
                Fiber.@yield();
            }
        }

        /// <summary>
        /// Yields each frame for as long as the message window reports busy.
        /// </summary>
        public void wait_for_message() {
            while(Globals.game_message.busy) {
                Fiber.@yield();
            }
        }

        [Overwrite]
        public void command_101() {
            // Waits for the previous message to close before overwriting its face, background and
            // position settings.
            wait_for_message();
            Globals.game_message.face_name = (string)@params[0];
            Globals.game_message.face_index = (int)@params[1];
            Globals.game_message.background = (int)@params[2];
            Globals.game_message.position = (int)@params[3];

            // CONTINUE MESSAGE STRING
            // new variation of the same thing
            while(continue_message_string_qm()) {
                // Consumes following 401 lines, and also following 101 commands when more than
                // four rows are allowed, so that back-to-back Show Text commands fill one message.
                // A 101 consumed this way adds no text and its face settings are not applied.
                ++index;
                if(list[index].code == 401) {
                    Globals.game_message.add((string)list[index].parameters[0]);
                }
                // MESSAGE ROWS SETTINGS
                if(Globals.game_message.texts.size >= Variable.message_rows) {
                    // Stops consuming once the message holds message_rows lines.
                    break;
                }
            }

            // A choice, number input or item choice right after the text is set up in the same
            // message, and index moves onto it so run does not execute it a second time.
            switch(next_event_code) {
            case 102:
                index += 1;
                setup_choices(list[index].parameters);
                break;
            case 103:
                index += 1;
                setup_num_input(list[index].parameters);
                break;
            case 104:
                index += 1;
                setup_item_choice(list[index].parameters);
                break;
            }

            // Blocks until the player has closed the message, including any choice or input shown
            // with it.
            wait_for_message();
        }

        /// <summary>
        /// Same steps as command_101, but gathers only consecutive 401 lines with no row limit.
        /// execute_command does not dispatch to it, because its name is not command_ followed by
        /// just a code.
        /// </summary>
        public void command_101_overwritten_from_file_Yanfly_Message_System() {
            wait_for_message();
            Globals.game_message.face_name = (string)@params[0];
            Globals.game_message.face_index = (int)@params[1];
            Globals.game_message.background = (int)@params[2];
            Globals.game_message.position = (int)@params[3];

            while(next_event_code == 401) {
                ++index;
                Globals.game_message.add((string)list[index].parameters[0]);
            }

            switch(next_event_code) {
            case 102:
                index += 1;
                setup_choices(list[index].parameters);
                break;
            case 103:
                index += 1;
                setup_num_input(list[index].parameters);
                break;
            case 104:
                index += 1;
                setup_item_choice(list[index].parameters);
                break;
            }

            wait_for_message();
        }

        /// <summary>
        /// True when the next entry is a 401 text line, or a 101 while message_rows is above 4.
        /// Example: with message_rows 6, two Show Text commands in a row merge into one message.
        /// </summary>
        internal bool continue_message_string_qm() {
            if(next_event_code == 101 && Variable.message_rows > 4) return true;
            return next_event_code == 401;
        }

        /// <summary>
        /// Show Choices without preceding text: sets up the choices, then yields while
        /// game_message.choice stays true.
        /// </summary>
        public void command_102() {
            wait_for_message();
            setup_choices(@params);

            while(Globals.game_message.choice) {
                Fiber.@yield();
            }
        }

        /// <summary>
        /// Expects params[0] to be a List&lt;string&gt; and params[1] the cancel type as an int.
        /// The callback reads indent when it fires; at that point the fiber is paused inside the
        /// waiting command, so the picked index lands at that command's indent, where command_402
        /// and command_403 read it.
        /// </summary>
        public void setup_choices(object[] @params) {

            
            foreach(var choice in (List<string>)@params[0]) { // poor man's splice
                Globals.game_message.choices.push(choice);
            }

            Globals.game_message.choice_cancel_type = (int)@params[1];
            Globals.game_message.choice_proc += n => this.branch[indent] = n;
        }

        /// <summary>
        /// When branch of a choice: skips its nested block unless the stored choice index equals
        /// this branch's params[0].
        /// </summary>
        public void command_402() {
            if((int)this.branch[indent] != (int)@params[0]) {
                // choice is wrong
                command_skip();
            }
        }

        /// <summary>
        /// Cancel branch: its nested block runs only when branch holds 4 at this indent.
        /// </summary>
        public void command_403() {
            if((int)this.branch[indent] != 4) {
                // 'cancel branch' was not chosen
                command_skip();
            }
        }

        /// <summary>
        /// Sets up the number input, then yields while game_message.num_input stays true.
        /// </summary>
        public void command_103() {
            wait_for_message();
            setup_num_input(@params);
            while(Globals.game_message.num_input) {
                Fiber.@yield();
            }
        }

        /// <summary>
        /// params[0] is the variable that receives the number and params[1] the maximum digit
        /// count.
        /// </summary>
        public void setup_num_input(Object[] @params) {
            Globals.game_message.num_input_variable_id = (int)@params[0];
            Globals.game_message.num_input_digits_max = (int)@params[1];
        }

        /// <summary>
        /// Sets up the item choice, then yields while game_message.item_choice stays true.
        /// </summary>
        public void command_104() {
            wait_for_message();
            setup_item_choice(@params);
            while(Globals.game_message.item_choice) {
                Fiber.@yield();
            }
        }

        public void setup_item_choice(object[] @params) {
            Globals.game_message.item_choice_variable_id = (int)@params[0];
        }

        /// <summary>
        /// Waits until no message is visible, which is stricter than not busy, then switches the
        /// message to scroll mode and appends every following 405 line.
        /// </summary>
        public void command_105() {
            while(Globals.game_message.visible) {
                Fiber.@yield();
            }
            Globals.game_message.scroll_mode = true;
            Globals.game_message.scroll_speed = (int)@params[0];
            Globals.game_message.scroll_no_fast = (bool)@params[1];
            while(next_event_code == 405) {
                index += 1;
                Globals.game_message.add((string)list[index].parameters[0]);
            }
            wait_for_message();
        }

        /// <summary>
        /// Gathers this comment line and the following 408 continuation lines into comments,
        /// replacing the list left by any earlier comment command.
        /// </summary>
        public void command_108() {
            this.comments = new RList<string> { (string)@params[0] };
            while(next_event_code == 408) {
                index += 1;
                this.comments.push((string)list[index].parameters[0]);
            }
        }

        internal RList<string> comments;

        /// <summary>
        /// Conditional Branch: params[0] selects the kind of test. The result is stored as a bool
        /// in branch for the matching Else (411), and the true block is skipped when it is false.
        /// Any kind number not handled here leaves the result false.
        /// </summary>
        public void command_111() {
            bool result = false;
            switch((int)@params[0]) {
            case 0: // switch
                // params[2] 0 tests for ON and any other value for OFF.
                result = Globals.game_switches[(int)@params[1]] == ((int)@params[2] == 0);
                break;
            case 1: // Variables
                var value1 = Globals.game_variables[(int)@params[1]];
                int value2;
                // params[2] 0 compares with the constant params[3]; otherwise with the variable
                // numbered params[3].
                if((int)@params[2] == 0) {
                    value2 = (int)@params[3];
                } else {
                    value2 = Globals.game_variables[(int)@params[3]];
                }
                // Operator codes: 0 equal, 1 at least, 2 at most, 3 greater, 4 less, 5 not equal.
                // Example: code 1 with values 5 and 5 gives true.
                switch((int)@params[4]) {
                case 0: result = value1 == value2; break;
                case 1: result = value1 >= value2; break;
                case 2: result = value1 <= value2; break;
                case 3: result = value1 > value2; break;
                case 4: result = value1 < value2; break;
                case 5: result = value1 != value2; break;
                }
                break;
            case 2: // Self Switch
                // Needs an owning event, so with event_id 0 the result stays false. The first
                // character of the params[1] string is the switch letter in the key.
                if(event_id > 0) {
                    var key = new SelfSwitchKey(map_id, event_id, ((string)@params[1])[0]);
                    result = Globals.game_self_switches[key] == ((int)@params[2] == 0);
                }
                break;
            case 3: // Timer
                // Only while the timer runs: params[2] 0 tests sec at least params[1], any other
                // value at most params[1].
                if(Globals.game_timer.working) {
                    var sec = Globals.game_timer.sec;
                    result = ((int)@params[2] == 0) ? sec >= (int)@params[1]
                        : sec <= (int)@params[1];
                }
                break;
            case 4: // Actor
                // params[2] selects the test: in party, name, class, skill, weapon, armor or
                // state, each against params[3]. An unknown actor leaves the result false.
                var actor = Globals.game_actors[(int)@params[1]];
                if(actor != null) {
                    switch((int)@params[2]) {
                    case 0: result = Globals.game_party.members.Contains(actor); break;
                    case 1: result = actor.name == (string)@params[3]; break;
                    case 2: result = actor.class_id == (int)@params[3]; break;
                    case 3: result = actor.skill_learn(Globals.data_skills[(int)@params[3]]); break;
                    case 4: result = actor.weapons.Contains(Globals.data_weapons[(int)@params[3]]); break;
                    case 5: result = actor.armors.Contains(Globals.data_armors[(int)@params[3]]); break;
                    case 6: result = actor.state((int)@params[3]); break;
                    }
                }
                break;
            case 5: // Enemy
                var enemy = (Game_Enemy)Globals.game_troop.members[(int)@params[1]];
                if(enemy != null) {
                    switch((int)@params[2]) {
                    case 0: result = enemy.exist;  break;
                    case 1: result = enemy.state((int)@params[3]);  break;
                    }
                }
                break;
            case 6: // Character
                // True when the character found by get_character faces direction params[2]; false
                // when none is found, such as in battle.
                var character = get_character((int)@params[1]);
                if(character != null) {
                    result = character.direction == (int)@params[2];
                }
                break;
            case 7: // Gold
                // params[2] 0 means at least and 1 at most, and 2 is a strict less-than; any other
                // value leaves the result false.
                switch((int)@params[2]) {
                case 0: result = Globals.game_party.gold >= (int)@params[1];  break;
                case 1: result = Globals.game_party.gold <= (int)@params[1];  break;
                case 2: result = Globals.game_party.gold < (int)@params[1];  break;
                }
                break;
            case 8: // Item
                result = Globals.game_party.has_item(Globals.data_items[(int)@params[1]]);
                break;
            case 9: // Weapon
                // params[2] is passed to has_item together with the weapon; the armor case does
                // the same.
                result = Globals.game_party.has_item(Globals.data_weapons[(int)@params[1]],
                  (bool)@params[2]);
                break;
            case 10: // Armor
                result = Globals.game_party.has_item(Globals.data_armors[(int)@params[1]],
                  (bool)@params[2]);
                break;
            case 11: // Button
                // True while the button in params[1] is held during this frame.
                result = Input.press((Command)@params[1]);
                break;
            case 12: // Script
                // Calls the public parameterless method whose name is params[1], for example
                // EB_001 gives true; a name that matches no method gives false.
                result = beval((string)@params[1]);
                break;
            case 13: // vehicle
                result = (int)Globals.game_player.vehicle_type == (int)@params[1];
                break;
            }
            // Stored before the check so that an Else (411) at this indent reads the same value.
            this.branch[indent] = result;
            if(!(bool)this.branch[indent]) {
            // Condition is false
                command_skip();
            }
        }

        /// <summary>
        /// Reference-type values count as true; boxed ints and floats count as true when non-zero;
        /// any other value type, such as a bool, gives false.
        /// </summary>
        bool to_bool(object o) {
            var type = o.GetType();
            if(type.IsClass) return o != null;
            if(type.IsValueType) {
                if(o as int?       != null) return (int)o != 0;
                if(o as float?     != null) return (float)o != 0.0f;
            }
            return false;
        }
        /// <summary>
        /// Reference-type values map to 1, ints pass through and floats are truncated toward zero;
        /// other value types, including bool, give 0. Example: 2.7f becomes 2 and true becomes 0.
        /// </summary>
        int to_int(object o) {
            var type = o.GetType();
            if(type.IsClass) return o == null ? 0 : 1;
            if(type.IsValueType) {
                if(o as int?    != null) return (int)o;
                if(o as float?  != null) return (int)(float)o;
            }
            return 0;
        }

        /// <summary>
        /// Script text is treated as a method name, not as code: a public parameterless method of
        /// this class with that exact name is invoked, and an unknown name does nothing.
        /// </summary>
        void eval(string script) {
            var methodInfo = GetType().GetMethod(script);
            if(methodInfo != null) {
                methodInfo.Invoke(this, null);
            }
        }
        /// <summary>
        /// The named method must return bool, because the result is unboxed to bool; unboxing any
        /// other type throws InvalidCastException.
        /// </summary>
        bool beval(string script) {
            var methodInfo = GetType().GetMethod(script);
            if(methodInfo != null) {
                return (bool)methodInfo.Invoke(this, null);
            }
            return false;
        }
        /// <summary>
        /// The named method must return float, because unboxing a boxed int or any other type to
        /// float throws; command_122 truncates the result to int.
        /// </summary>
        float feval(string script) {
            var methodInfo = GetType().GetMethod(script);
            if(methodInfo != null) {
                return (float)methodInfo.Invoke(this, null);
            }
            return 0;
        }

        public void command_411() {
            // ELSE branch
            if((bool)this.branch[indent]) {
                command_skip();
            }
        }

        /// <summary>
        /// Loop start does nothing itself; looping comes from command_413 stepping back to this
        /// entry.
        /// </summary>
        public void command_112() {
        }

        /// <summary>
        /// Repeat Above: steps index back to the nearest earlier entry at the same indent, the
        /// loop's start, so run's increment resumes at the first command inside the loop.
        /// </summary>
        public void command_413() {
            while(true) {
                index -= 1;
                if(list[index].indent == indent) {
                    break;
                }
            }
        }

        /// <summary>
        /// Break Loop: scans forward for a 413 whose indent is shallower than this command's and
        /// leaves index on it, so run continues after the loop. With no such 413 it stops on the
        /// last entry of the list.
        /// </summary>
        public void command_113() {
            while(true) {
                index += 1;
                if(index >= list.Count - 1) {
                    break;
                }

                if(list[index].code == 413) {
                    if(list[index].indent < indent) {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Exit Event Processing: sets index to list.Count, so the run loop's next check reads
        /// list[Count + 1], past every entry.
        /// </summary>
        public void command_115() {
            index = list.Count;
        }

        /// <summary>
        /// Runs the common event synchronously within this interpreter's fiber: yields inside the
        /// child suspend the parent too, so this command returns only after the child's list has
        /// finished. The child keeps event_id only while the parent is on its setup map.
        /// </summary>
        public void command_117() {
            // Call Common Event
            var common_event = Globals.data_common_events[(int)@params[0]];
            if(common_event != null) {
                var child_interp =
                  new Game_Interpreter(depth + 1);
                child_interp.setup(common_event.list, same_map ? event_id : 0);
                child_interp.run();
            }
        }

        /// <summary>
        /// Label marker; it does nothing itself and command_119 searches for it.
        /// </summary>
        public void command_118() {
        }

        /// <summary>
        /// Jump to Label: searches from the top of the list for the first 118 with the same name
        /// and sets index to it, so run's increment continues after the label. With no match, index
        /// is unchanged.
        /// </summary>
        public void command_119() {
            // Jump to label
            var label_name = (string)@params[0];
            for(int i = 0; i < this.list.Count; i++) {
                if(list[i].code == 118 &&
                  (string)list[i].parameters[0] == label_name) {
                    this.index = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets every switch from params[0] to params[1] inclusive; params[2] 0 turns them ON and
        /// any other value OFF.
        /// </summary>
        public void command_121() {
            for(int i = (int)@params[0]; i <= (int)@params[1];  i++) {
                Globals.game_switches[i] = (int)@params[2] == 0;
            }
        }

        public void command_122() {
            var value = 0;

            // params[3] chooses the source: constant, variable, random, game data or script
            // method.
            switch((int)@params[3]) {
            case 0:
                value = (int)@params[4];
                break;
            case 1:
                value = Globals.game_variables[(int)@params[4]];
                break;
            case 2:
                // Random value computed as params[4] + GM.rand(params[5] - params[4] + 1); for
                // example, bounds 3 and 7 call GM.rand(5) and add 3.
                value = (int)@params[4] +
                  (GM.rand((int)@params[5] - (int)@params[4] + 1));
                break;
            case 3:
                value = game_data_operand(
                  (int)@params[4],(int)@params[5], (int)@params[6]);
                break;
            case 4:
                value = (int)feval((string)@params[4]);
                break;
            }

            // The same value is applied to every variable from params[0] to params[1] inclusive
            // with operation params[2].
            for(int i = (int)@params[0]; i <= (int)@params[1]; i++) {
                operate_variable(i, (int)@params[2], value);
            }
        }
        /// <summary>
        /// Reads game data for Control Variables: type selects the source and param1 and param2
        /// pick within it. Any case that finds nothing, or codes not handled here, return 0.
        /// </summary>
        internal int game_data_operand(int type, int param1, int param2) {
            switch(type) {
            case 0: // Normal item
              return Globals.game_party.item_number(Globals.data_items[param1]);
            case 1:
              return Globals.game_party.item_number(Globals.data_weapons[param1]);
            case 2:
              return Globals.game_party.item_number(Globals.data_armors[param1]);
            case 3:
              var actor = Globals.game_actors[param1];
              if(actor != null) {
                switch(param2) {
                case 0: return actor.level;
                case 1: return actor.exp;
                case 2: return actor.hp;
                case 3: return actor.mp;
                default:
                    // Codes 4 to 11 map to actor.param(0) through param(7); for example, code 6
                    // reads param(2).
                    if(param2 >= 4 && param2 <= 11) {
                        return actor.param(param2 - 4);
                    }
                    break;
                }
              }
              break;
            case 4: // Enemy
              var enemy = Globals.game_troop.members[param1] as Game_Battler;
              if(enemy != null) {
                switch(param2) {
                case 0: return enemy.hp;
                case 1: return enemy.mp;
                default:
                    // Codes 2 to 9 map to enemy.param(0) through param(7); for example, code 2
                    // reads param(0).
                    if(param2 >= 2 && param2 <= 9) {
                        return enemy.param(param2 - 2);
                    }
                    break;
                }
              }
              break;
            case 5: // character
              // Uses get_character, so in battle, or when the event is gone, the result is 0.
              var character = get_character(param1);
              if(character != null) {
                switch(param2) {
                case 0: return character.x;
                case 1: return character.y;
                case 2: return character.direction;
                case 3: return character.screen_x;
                case 4: return character.screen_y;
                }
              }
              break;
            case 6: // Party
              // Returns the actor ID of the party member at index param1, or 0 when there is none.
              var actor2 = Globals.game_party.members[param1] as Game_Battler;
              if(actor2 == null) { return 0; }
              return (actor2 as Game_Actor).id;
            case 7: // Other
              switch(param1) {
              case 0: return Globals.game_map.map_id;
              case 1: return Globals.game_party.members.Count;
              case 2: return Globals.game_party.gold;
              case 3: return Globals.game_party.steps;
              // Whole seconds of play: for example, 3600 frames at 60 frames per second gives 60.
              case 4: return (int)(Graphics.frame_count / Graphics.frame_rate);
              case 5: return Globals.game_timer.sec;
              case 6: return Globals.game_system.save_count;
              case 7: return Globals.game_system.battle_count;
              }
              break;
            }
            return 0;
        }

        /// <summary>
        /// Operation 0 sets, 1 adds, 2 subtracts, 3 multiplies, 4 divides and 5 takes the
        /// remainder; any other value changes nothing. If any exception is thrown, such as dividing
        /// by zero, the variable is set to 0 instead. Example: x % 0 leaves the variable at 0.
        /// </summary>
        public void operate_variable(int variable_id, int operation_type,
          int value) {
            try {
            switch(operation_type) {
            case 0:
                Globals.game_variables[variable_id] = value;
                break;
            case 1:
                Globals.game_variables[variable_id] =
                  Globals.game_variables[variable_id] + value;
                break;
            case 2:
                Globals.game_variables[variable_id] =
                  Globals.game_variables[variable_id] - value;
                break;
            case 3:
                Globals.game_variables[variable_id] =
                  Globals.game_variables[variable_id] * value;
                break;
            case 4:
                Globals.game_variables[variable_id] =
                  Globals.game_variables[variable_id] / value;
                break;
            case 5:
                Globals.game_variables[variable_id] =
                  Globals.game_variables[variable_id] % value;
                break;
            }
            } catch {
                Globals.game_variables[variable_id] = 0;
            }
        }

        /// <summary>
        /// Needs an owning event. The first character of params[0] is the switch letter, and
        /// params[1] 0 turns it ON.
        /// </summary>
        public void command_123() {
            if(event_id > 0) {
                var key = new SelfSwitchKey(map_id, event_id, ((string)@params[0])[0]);
                Globals.game_self_switches[key] = (int)@params[1] == 0;
            }
        }

        public void command_124() {
            if((int)@params[0] == 0) {
                // params[1] is in seconds and is converted to frames; for example, 5 at 60 frames
                // per second starts the timer at 300.
                Globals.game_timer.start((int)@params[1] * Graphics.frame_rate);
            } else {
                Globals.game_timer.stop();
            }
        }

        public void command_125() {
            // A negative value from operate_value removes gold through the same gain_gold call.
            var value = operate_value((int)@params[0], (int)@params[1],
              (int)@params[2]);
            Globals.game_party.gain_gold(value);
        }

        public void command_126() {
            var value = operate_value(
              (int)@params[1], (int)@params[2], (int)@params[3]);
            Globals.game_party.gain_item(Globals.data_items[(int)@params[0]], value);
        }

        public void command_127() {
            // When params has no fifth entry the flag is false, so shorter parameter arrays still
            // work; command_128 does the same for armor.
            var value = operate_value((int)@params[1], (int)@params[2],
              (int)@params[3]);
            // Include equipping to # of Party Members
            Globals.game_party.gain_item(Globals.data_weapons[(int)@params[0]], value,
              @params.Length > 4 && (bool)@params[4]);
        }

        public void command_128() {
            var value = operate_value((int)@params[1], (int)@params[2],
              (int)@params[3]);
            // Include equipping to # of Party Members
            Globals.game_party.gain_item(Globals.data_armors[(int)@params[0]],
              value, @params.Length > 4 && (bool)@params[4]);
        }

        public void command_129() {
            var actor = Globals.game_actors[(int)@params[0]];
            if(actor != null) {
                if((int)@params[1] == 0) { // Add
                    // When params[2] is 1, the actor's setup is run again with its own ID before
                    // it joins.
                    if((int)@params[2] == 1) {
                        Globals.game_actors[(int)@params[0]].setup((int)@params[0]);
                    }
                    Globals.game_party.add_actor((int)@params[0]);
                } else { // Remove
                    Globals.game_party.remove_actor((int)@params[0]);
                }
            }
        }

        public void command_132() {
            Globals.game_system.battle_bgm = (BGM)@params[0];
        }

        public void command_133() {
            Globals.game_system.battle_end_me = (ME)@params[0];
        }

        public void command_134() {
            // params[0] 0 disables saving and any other value enables it; the menu, encounter and
            // formation toggles below use the same convention.
            Globals.game_system.save_disabled = (int)@params[0] == 0;
        }

        public void command_135() {
            Globals.game_system.menu_disabled = (int)@params[0] == 0;
        }

        public void command_136() {
            Globals.game_system.encounter_disabled = (int)@params[0] == 0;
            // Rebuilt immediately so the encounter counter reflects the new setting.
            Globals.game_player.make_encounter_count();
        }

        public void command_137() {
            Globals.game_system.formation_disabled = (int)@params[0] == 0;
        }

        public void command_138() {
            Globals.game_system.window_tone = (Tone)@params[0];
        }

        public void command_201() {
            if(Globals.game_party.in_battle) {
                return;
            }

            // Waits until no transfer is pending and no message is visible before reserving a new
            // transfer; nothing happens in battle.
            while(Globals.game_player.transfer || Globals.game_message.visible) {
                Fiber.@yield();
            }

            int map_id, x, y;
            if((int)@params[0] == 0) { // Direct designation
                map_id = (int)@params[1];
                x = (int)@params[2];
                y = (int)@params[3];
            } else { // designated by variable
              map_id = Globals.game_variables[(int)@params[1]];
              x = Globals.game_variables[(int)@params[2]];
              y = Globals.game_variables[(int)@params[3]];
            }
            // params[4] is passed as the direction and params[5] becomes the fade type; the loop
            // below then yields until the transfer has completed.
            Globals.game_player.reserve_transfer(map_id, x, y,
              (int)@params[4]);
            Globals.game_temp.fade_type = (int)@params[5];
            while(Globals.game_player.transfer) {
                Fiber.@yield();
            }
        }

        public void command_202() {
            int x, y, map_id;
            if((int)@params[1] == 0) { // Direct designation
                map_id = (int)@params[2];
                x = (int)@params[3];
                y = (int)@params[4];
            } else { // designated by variable
                map_id = Globals.game_variables[(int)@params[2]];
                x = Globals.game_variables[(int)@params[3]];
                y = Globals.game_variables[(int)@params[4]];
            }

            // params[0] selects the vehicle; the location comes from constants or variables, as
            // with the player transfer.
            var vehicle = Globals.game_map.vehicles[(int)@params[0]];
            if(vehicle != null) {
                vehicle.set_location(map_id, x, y);
            }
        }

        public void command_203() {
            // Mode params[1]: 0 moves to constant coordinates, 1 to coordinates taken from
            // variables, and any other value swaps places with the character found from params[2].
            // A params[4] above 0 then sets the facing direction.
            var character = get_character((int)@params[0]);
            if(character != null) {
                if((int)@params[1] == 0) {
                // Set location
                    var x = (int)@params[2];
                    var y = (int)@params[3];
                    character.moveto(x, y);
                } else if((int)@params[1] == 1) {
                // Set location by variable
                    var x = Globals.game_variables[(int)@params[2]];
                    var y = Globals.game_variables[(int)@params[3]];
                    character.moveto(x, y);
                } else { // Exchange with event
                    var character2 = get_character((int)@params[2]);
                    if(character2 != null) {
                        character.swap(character2);
                    }
                }

                if((int)@params[4] > 0) {
                    character.set_direction((int)@params[4]);
                }
            }
        }

        public void command_204() {
            if(Globals.game_party.in_battle) {
                return;
            }

            // Waits for any earlier scroll to finish, then starts the new one without waiting for
            // it.
            while(Globals.game_map.scrolling) {
                Fiber.@yield();
            }
            Globals.game_map.start_scroll((int)@params[0], (int)@params[1], (int)@params[2]);
        }

        public void command_205() {
            // Refreshes the map first, so the move route is given to the event as it is now.
            if(Globals.game_map.need_refresh) {
                Globals.game_map.refresh();
            }
            var character = get_character((int)@params[0]);
            if(character != null) {
                character.force_move_route((MoveRoute)@params[1]);
                // When the route asks to wait, yields until the character stops forcing the route.
                if((@params[1] as MoveRoute).wait) {
                    while(character.move_route_forcing) {
                        Fiber.@yield();
                    }
                }
            }
        }

        public void command_206() {
            Globals.game_player.get_on_off_vehicle();
        }

        public void command_211() {
            // params[0] 0 makes the player transparent.
            Globals.game_player.transparent = (int)@params[0] == 0;
        }

        public void command_212() {
            Game_Character character = get_character((int)@params[0]);
            if(character != null) {
                character.animation_id = (int)@params[1];
                if((bool)@params[2]) {
                    // When params[2] is set, yields until the character's animation_id falls back
                    // to 0; command_213 waits on balloon_id the same way.
                    while(character.animation_id > 0) {
                        Fiber.@yield();
                    }
                }
            }
        }

        public void command_213() {
            var character = get_character((int)@params[0]);
            if(character != null) {
                character.balloon_id = (int)@params[1];
                if((bool)@params[2]) {
                    while(character.balloon_id > 0) {
                        Fiber.@yield();
                    }
                }
            }
        }

        public void command_214() {
            // Erases only this interpreter's own event, and only while on its setup map.
            if(same_map && event_id > 0) {
                Globals.game_map.events[event_id].erase();
            }
        }

        public void command_216() {
            Globals.game_player.followers.visible = (int)@params[0] == 0;
            // Refreshed so the change in follower visibility takes effect at once.
            Globals.game_player.refresh();
        }

        public void command_217() {
            if(Globals.game_party.in_battle) {
                return;
            } else {
                Globals.game_player.followers.gather();
                // Yields until the followers report they have gathered; nothing happens in battle.
                while(!Globals.game_player.followers.is_gather) {
                    Fiber.@yield();
                }
            }
        }

        public void command_221() {
            while(Globals.game_message.visible) {
                Fiber.@yield();
            }
            // Fades over 30 frames and then waits the same 30 updates, so the next command runs
            // after the fade; command_222 fades in the same way.
            screen.start_fadeout(30);
            wait(30);
        }

        public void command_222() {
            while(Globals.game_message.visible) {
                Fiber.@yield();
            }
            screen.start_fadein(30);
            wait(30);
        }

        public void command_223() {
            // When params[2] is set, waits the full duration params[1]; the flash and shake
            // commands below wait the same way on their own duration parameter.
            screen.start_tone_change(
              (Tone)@params[0], (int)@params[1]);
            if((bool)@params[2]) {
                wait((int)@params[1]);
            }
        }

        public void command_224() {
            screen.start_flash(
              (Color)@params[0], (int)@params[1]);
            if((bool)@params[2]) {
                wait((int)@params[1]);
            }
        }

        public void command_225() {
            screen.start_shake((int)@params[0], (int)@params[1],
              (int)@params[2]);
            if((bool)@params[3]) {
                wait((int)@params[2]);
            }
        }

        public void command_230() {
            wait((int)@params[0]);
        }

        public void command_231() {
            int x, y;
            // params[3] 0 takes coordinates from constants, otherwise from the variables named by
            // params[4] and params[5]; params[0] is the picture number.
            if((int)@params[3] == 0) {
                x = (int)@params[4];
                y = (int)@params[5];
            } else {
                x = Globals.game_variables[(int)@params[4]];
                y = Globals.game_variables[(int)@params[5]];
            }

            screen.pictures[(int)@params[0]].show(
              (string)@params[1], (int)@params[2], x, y,
              (int)@params[6], (int)@params[7]
            , (int)@params[8], (int)@params[9]
            );
        }
        public void command_232() {
            int x, y;
            if((int)@params[2] == 0) {
                x = (int)@params[3];
                y = (int)@params[4];
            } else {
                x = Globals.game_variables[(int)@params[3]];
                y = Globals.game_variables[(int)@params[4]];
            }

            // params[9] is the move duration; when params[10] is set, the interpreter waits that
            // many updates.
            screen.pictures[(int)@params[0]].move(
              (int)@params[1], x, y,
              (int)@params[5], (int)@params[6],
              (int)@params[7], (int)@params[8], (int)@params[9]
            );

            if((bool)@params[10]) {
                wait((int)@params[9]);
            }
        }
        public void command_233() {
            screen.pictures[(int)@params[0]].rotate((int)@params[1]);
        }
        public void command_234() {
            screen.pictures[(int)@params[0]].start_tone_change(
              (Tone)@params[1], (int)@params[2]);
            if((bool)@params[3]) {
                wait((int)@params[2]);
            }
        }
        public void command_235() {
            screen.pictures[(int)@params[0]].erase();
        }

        public void command_236() {
            // Weather changes are ignored in battle; params[2] is the duration used for the
            // optional wait.
            if(Globals.game_party.in_battle) {
                return;
            }
            screen.change_weather((string)@params[0], (int)@params[1],
              (int)@params[2]);
            if((bool)@params[3]) {
                wait((int)@params[2]);
            }
        }

        public void command_241() {
            (@params[0] as BGM).play(0);
        }

        public void command_242() {
            // The duration is given in seconds and passed on in milliseconds: for example, 5
            // becomes 5000. The BGS fade below converts the same way.
            BGM.fade((int)@params[0] * 1000);
        }

        public void command_243() {
            Globals.game_system.save_bgm();
        }

        /// <summary>
        /// Restores the music saved earlier with command_243.
        /// </summary>
        public void command_244() {
            Globals.game_system.replay_bgm();
        }

        public void command_245() {
            (@params[0] as BGS).play();
        }

        public void command_246() {
            BGS.fade((int)@params[0] * 1000);
        }

        public void command_249() {
            (@params[0] as ME).play();
        }

        public void command_250() {
            (@params[0] as SE).play();
        }

        public void command_251() {
            SE.stop();
        }

        public void command_261() {
            // Waits until no message is visible, yields one more frame, then plays the movie from
            // the Movies folder; an empty name plays nothing.
            while(Globals.game_message.visible) {
                Fiber.@yield();
            }
            Fiber.@yield();
            var name = (string)@params[0];
            if(name.Length > 0) {
                Graphics.play_movie("Movies/" + name);
            }
        }

        public void command_281() {
            // params[0] 0 turns the map name display on.
            Globals.game_map.name_display = (int)@params[0] == 0;
        }

        public void command_282() {
            Globals.game_map.change_tileset((int)@params[0]);
        }

        public void command_283() {
            Globals.game_map.change_battleback((string)@params[0], (string)@params[1]);
        }

        public void command_284() {
            Globals.game_map.change_parallax((string)@params[0], (bool)@params[1],
              (bool)@params[2], (int)@params[3], (int)@params[4]);
        }

        /// <summary>
        /// params[1] selects the datum: 0 terrain tag, 1 event ID, 2 to 4 tile ID on layers 0 to 2,
        /// and any other value the region ID. Example: params[1] 3 reads layer 1. The result goes
        /// into variable params[0].
        /// </summary>
        public void command_285() {
            int x, y;
            if((int)@params[2] == 0) { // Direct designation
                x = (int)@params[3];
                y = (int)@params[4];
            } else { // designated by variable
                x = Globals.game_variables[(int)@params[3]];
                y = Globals.game_variables[(int)@params[4]];
            }
            var value = 0;
            switch((int)@params[1]) {
            case 0: // Terrain Tag
                value = Globals.game_map.terrain_tag(x, y);
                break;
            case 1: // Event ID
                value = Globals.game_map.event_id_xy(x, y);
                break;
            case 2: // Tile ID (Layer 1)
            case 3: // Tile ID (Layer 2)
            case 4: // Tile ID (Layer 3)
                value = Globals.game_map.tile_id(x, y, (int)@params[1] - 2);
                break;
            default:
                value = Globals.game_map.region_id(x, y);
                break;
            }
            Globals.game_variables[(int)@params[0]] = value;
        }

        /// <summary>
        /// Battle Processing: does nothing in battle. The troop comes from a constant, a variable
        /// or a random encounter, and a battle scene is called only when data_troops has that
        /// troop. The yield runs in every case.
        /// </summary>
        public void command_301() {
            if(Globals.game_party.in_battle) {
                return;
            }

            var troop_id = 0;
            if((int)@params[0] == 0) { // Direct designation
                troop_id = (int)@params[1];
            } else if((int)@params[0] == 1) {// designation with a variable
                troop_id = Globals.game_variables[(int)@params[1]];
            } else { // When Random
                troop_id = Globals.game_player.make_encounter_troop_id();
            }
            if(Globals.data_troops[troop_id] != null) {
                var can_escape = (bool)@params[2];
                var can_lose = (bool)@params[3];
                BattleManager.setup(troop_id, can_escape, can_lose);

                // Last value of branch refers to return value of battle call
                BattleManager.event_proc = n => this.branch[indent] = n;
                Globals.game_player.make_encounter_count();
                SceneManager.call(new Scene_Battle());
            }

            Fiber.@yield();
        }

        public void command_601() {
            // "If the battle was won"
            if((int)this.branch[indent] != 0) {
                command_skip();
            }
        }

        public void command_602() {
            // "If the battle was escaped"
            if((int)this.branch[indent] != 1) {
                command_skip();
            }
        }

        public void command_603() {
            // "If the battle was lost"
            if((int)this.branch[indent] != 2) {
                command_skip();
            }
        }

        public void command_302() {
            if(Globals.game_party.in_battle) {
                return;
            }

            // Builds one int[] per goods row from this command's params and from each following
            // 605 entry through to_int, so bools become 0 and reference values 1. params[4] is
            // also passed to prepare separately as a bool.
            var goods = new RList<int[]> { new RList<object>(@params).Collect(param => to_int(param)).ToArray() };

            while(next_event_code == 605) {
                index += 1;
                goods.Add(new RList<object>(list[index].parameters).Collect(param => to_int(param)).ToArray());
            }
            // The scene is prepared after SceneManager.call has made it the current scene; the
            // yield then hands control to it.
            SceneManager.call(new Scene_Shop());
            (SceneManager._scene as Scene_Shop).prepare((RList<int[]>) goods, (bool)@params[4]);
            Fiber.@yield();
        }

        public void command_303() {
            if(Globals.game_party.in_battle) {
                return;
            }

            // Opens name input only when the actor's data exists, passing params[0] and params[1]
            // to prepare.
            if(Globals.data_actors[(int)@params[0]] != null) {
                SceneManager.call(new Scene_Name());
                (SceneManager._scene as Scene_Name).prepare((int)@params[0], (int)@params[1]);
                Fiber.@yield();
            }
        }

        /// <summary>
        /// Actors already dead are skipped, and an actor that dies from the change plays its
        /// collapse effect; if the whole party is dead afterwards, the game goes to the game over
        /// scene. params[5] is passed to change_hp.
        /// </summary>
        public void command_311() {
            var value = operate_value((int)@params[2], (int)@params[3], (int)@params[4]);

            foreach(var actor in iterate_actor_var((int)@params[0], (int)@params[1])) {
                if(actor.dead) {
                    continue;
                }
                actor.change_hp(value, (bool)@params[5]);
                if(actor.dead) {
                    actor.perform_collapse_effect();
                }
            }
            if(Globals.game_party.all_dead) {
                SceneManager.@goto(new Scene_Gameover());
            }
        }

        public void command_312() {
            var value = operate_value((int)@params[2], (int)@params[3], (int)@params[4]);

            foreach(var actor in iterate_actor_var((int)@params[0], (int)@params[1])) {
                // Adds value to each selected actor's mp directly, with no dead check.
                actor.mp = actor.mp + value;
            }
        }

        public void command_313() {
            foreach(var actor in iterate_actor_var((int)@params[0], (int)@params[1])) {
                // Records whether the actor was dead before the change, so the collapse effect
                // plays only for a new death.
                var dead = actor.dead;
                if((int)@params[2] == 0) {
                    actor.add_state((int)@params[3]);
                } else {
                    actor.remove_state((int)@params[3]);
                }
                if(actor.dead && !dead) {
                    actor.perform_collapse_effect();
                }
            }
        }

        public void command_314() {
            foreach(var actor in iterate_actor_var((int)@params[0], (int)@params[1])) {
                actor.recover_all();
            }
        }

        public void command_315() {
            var value = operate_value((int)@params[2], (int)@params[3], (int)@params[4]);
        
            foreach(var actor in iterate_actor_var((int)@params[0], (int)@params[1])) {
                // change_exp receives the new total, current exp plus value, not the delta;
                // params[5] is passed with it. command_316 does the same with levels.
                actor.change_exp(actor.exp + value, (bool)@params[5]);
            }
        }

        public void command_316() {
            var value = operate_value((int)@params[2], (int)@params[3], (int)@params[4]);

            foreach(var actor in iterate_actor_var((int)@params[0], (int)@params[1])) {
                actor.change_level(actor.level + value, (bool)@params[5]);
            }
        }

        public void command_317() {
            var value = operate_value((int)@params[3], (int)@params[4], (int)@params[5]);

            foreach(var actor in iterate_actor_var((int)@params[0], (int)@params[1])) {
                // params[2] chooses which parameter to raise by value.
                actor.add_param((int)@params[2], value);
            }
        }

        public void command_318() {
            foreach(var actor in
              iterate_actor_var((int)@params[0], (int)@params[1])) {
                if((int)@params[2] == 0) {
                    actor.learn_skill((int)@params[3]);
                } else {
                    actor.forget_skill((int)@params[3]);
                }
            }
        }

        public void command_319() {
            var actor = Globals.game_actors[(int)@params[0]];
            if(actor != null) {
                // params[1] and params[2] are passed to change_equip_by_id for the actor numbered
                // params[0].
                actor.change_equip_by_id((int)@params[1], (int)@params[2]);
            }
        }

        public void command_320() {
            var actor = Globals.game_actors[(int)@params[0]];
            if(actor != null) {
                actor.name = (string)@params[1];
            }
        }

        public void command_321() {
            var actor = Globals.game_actors[(int)@params[0]];
            // The class changes only when both the actor and the class data exist.
            if(actor != null && Globals.data_classes[(int)@params[1]] != null) {
                actor.change_class((int)@params[1]);
            }
        }

        public void command_322() {
            var actor = Globals.game_actors[(int)@params[0]];
            if(actor != null) {
                actor.set_graphic((string)@params[1], (int)@params[2],
                  (string)@params[3], (int)@params[4]);
            }
            // The player is refreshed even when the actor was not found.
            Globals.game_player.refresh();
        }

        public void command_323() {
            var vehicle = Globals.game_map.vehicles[(int)@params[0]];
            if(vehicle != null) {
                vehicle.set_graphic((string)@params[1], (int)@params[2]);
            }
        }

        public void command_324() {
            var actor = Globals.game_actors[(int)@params[0]];
            if(actor != null) {
                actor.nickname = (string)@params[1];
            }
        }

        /// <summary>
        /// Same rules as command_311 for enemies selected by troop index, but with no game over
        /// check.
        /// </summary>
        public void command_331() {
            var value = operate_value((int)@params[1], (int)@params[2], (int)@params[3]);

            foreach(var enemy in iterate_enemy_index((int)@params[0])) {
                if(enemy.dead) {
                    continue;
                }
                enemy.change_hp(value, (bool)@params[4]);
                if(enemy.dead) {
                    enemy.perform_collapse_effect();
                }
            }
        }

        public void command_332() {
            var value = operate_value((int)@params[1], (int)@params[2], (int)@params[3]);

            foreach(var enemy in iterate_enemy_index((int)@params[0])) {
                enemy.mp = enemy.mp + value;
            }
        }

        public void command_333() {
            foreach(var enemy in iterate_enemy_index((int)@params[0])) {
                // Records the state before the change, so the collapse effect plays only for a new
                // death.
                var dead = enemy.dead;
                if((int)@params[1] == 0) {
                    enemy.add_state((int)@params[2]);
                } else {
                    enemy.remove_state((int)@params[2]);
                }
                if(enemy.dead && !dead) {
                    enemy.perform_collapse_effect();
                }
            }
        }

        public void command_334() {
            foreach(var enemy in iterate_enemy_index((int)@params[0])) {
                enemy.recover_all();
            }
        }

        public void command_335() {
            foreach(var enemy in iterate_enemy_index((int)@params[0])) {
                enemy.appear();
                // Unique names are rebuilt after each enemy appears, so every listed enemy sees
                // the name changes made so far; command_336 does the same after each transform.
                Globals.game_troop.make_unique_names();
            }
        }

        public void command_336() {
            foreach(var enemy in  iterate_enemy_index((int)@params[0])) {
                enemy.transform((int)@params[1]);
                Globals.game_troop.make_unique_names();
            }
        }

        public void command_337() {
            foreach(var enemy in iterate_enemy_index((int)@params[0])) {
                // Animations are set only on enemies still alive.
                if(enemy.alive) {
                    enemy.animation_id = (int)@params[1];
                }
            }
        }

        public void command_339() {
            // Works only in battle, through iterate_battler. Battlers in a death state are
            // skipped; each forced action is handed to BattleManager and the interpreter yields
            // until it has been carried out, before moving on to the next battler.
            foreach(var battler in iterate_battler((int)@params[0],
              (int)@params[1])) {
                if(!battler.death_state) {
                    battler.force_action((int)@params[2], (int)@params[3]);
                    BattleManager.force_action(battler);
                    while(BattleManager.action_forced != null) {
                        Fiber.@yield();
                    }
                }
            }
        }

        public void command_340() {
            // Ends the battle, then yields so the scene change can take over.
            BattleManager.abort();
            Fiber.@yield();
        }

        public void command_351() {
            if(Globals.game_party.in_battle) {
                return;
            }
            // Resets the menu cursor position after calling the menu scene, then yields to let it
            // open; nothing happens in battle.
            SceneManager.call(new Scene_Menu());
            Window_MenuCommand.init_command_position();
            Fiber.@yield();
        }

        public void command_352() {
            if(Globals.game_party.in_battle) {
                return;
            }
            SceneManager.call(new Scene_Save());
            Fiber.@yield();
        }

        public void command_353() {
            // goto replaces the scene instead of stacking it; the yield lets the change take
            // effect.
            SceneManager.@goto(new Scene_Gameover());
            Fiber.@yield();
        }

        public void command_354() {
            SceneManager.@goto(new Scene_Title());
            Fiber.@yield();
        }

        public void command_355() {
            // The script text is used as a method name by eval; any exception thrown by the named
            // method is swallowed, so the event carries on.
            var script = (string)list[index].parameters[0];
            try {
                eval(script);
            } catch(Exception) {
            }
        }

        /// <summary>
        /// Fields are written in a fixed order that binary_read must follow exactly.
        /// </summary>
        public void binary_write(BinaryWriter bw) {
            bw.Write(depth);
            bw.Write(map_id);
            bw.Write(event_id);
            bw.Write(index);
            bw.Write(list);
        }

        /// <summary>
        /// Reads in the same order as binary_write. It does not touch fiber, branch or lock_player.
        /// </summary>
        public void binary_read(BinaryReader br) {
            depth = br.ReadInt32();
            map_id = br.ReadInt32();
            event_id = br.ReadInt32();
            index = br.ReadInt32();
            br.Read(ref list);
        }

        /// <summary>
        /// Blend mode values; setup_fog's default blend_type of 1 equals BLEND_ADD.
        /// </summary>
        public const int BLEND_NORMAL = 0;
        public int BLEND_ADD = 1;
        public int BLEND_SUB = 2;

        // Particle Effects
        internal void particle_effect(int @event = -1, string effect = "", string @lock = "event", int x = 0, int y = 0) {
            // -1 means this interpreter's own event.
            if(@event == -1) { @event = event_id;}
            // Effects are added only while the current scene is a Scene_Map; otherwise the call
            // does nothing.
            if(SceneManager.scene as Scene_Map != null) {
                (SceneManager.scene as Scene_Map).spriteset.add_effect(@event, effect, @lock, x, y);
            }
        }
        internal void particle_effect(int @event = -1, string[] effects = null, string @lock = "event", int x = 0, int y = 0) {
            // A null array adds nothing; otherwise each effect is added to the same event with the
            // same anchor and offset.
            if(effects == null) return;
            if(@event == -1) { @event = event_id; }
            foreach(var effect in effects) {
                if(SceneManager.scene as Scene_Map != null) {
                    (SceneManager.scene as Scene_Map).spriteset.add_effect(@event, effect, @lock, x, y);
                }
            }
        }

        // FFX (LFX) Effects
        // LFX : Lighting Effects Extension
        internal void remove_lfx(int key) {
            // Forwards to the lighting scene held by FFXLFX; the player_lfx methods below forward
            // the same way.
            FFXLFX.scene.remove_lfx(key);
        }
        internal void player_lfx(string preset, bool fade = false) {
            FFXLFX.scene.player_lfx(preset, fade);
        }
        internal void stop_player_lfx(bool fade = false) {
            FFXLFX.scene.stop_player_lfx(fade);
        }
        
       // FFX : Fog Effects Extension

        internal void setup_fog(string filename = "Fog01", int hue = 0, float opacity = 128f, 
            int blend_type = 1, float zoom = 1f, int sx = 4, int sy = 4, bool visible = true) {
            // All arguments are passed to the map's fog setup unchanged.
            Globals.game_map.setup_fog(filename, hue, opacity, blend_type, zoom, sx, sy, visible);
        }

        internal bool change_fog_tone(Tone tone, int duration = 0) {
            // Returns true after starting the change, which lasts duration frames; the other fog
            // helpers also return true.
            Globals.game_map.fog.start_tone_change(tone, duration);
            return true;
        }
        internal bool change_fog_opacity(int opacity, int duration = 0) {
            Globals.game_map.fog.start_opacity_change(opacity, duration);
            return true;
        }
        internal bool hide_fog() {
            Globals.game_map.fog.visible = false;
            return true;
        }
        internal bool show_fog() {
            Globals.game_map.fog.visible = true;
            return true;
        }

        // YEA-TileChanger
        // swaps tiles from a map
        internal void tile_swap(string old_tid, string new_tid, int layer = 0, int map_id = 0) {
            // Records the replacement in game_system for the given map and layer, passing map_id
            // on as given.
            Globals.game_system.add_tile_id(map_id, layer, old_tid, new_tid);
        }
        internal void tile_swap(string old_tid, string new_tid, int layer = 0) { // use current
            Globals.game_system.add_tile_id(Globals.game_map.map_id, layer, old_tid, new_tid);
        }
        // swaps tiles on a specific position
        internal void pos_swap(int x, int y, string tid, int layer = 0, int map_id = 0) {
            Globals.game_system.add_position_tile(map_id, x, y, layer, tid);
        }
        /// <summary>
        /// A four-argument call such as pos_swap(25, 23, tid, 2) binds to this overload, since it
        /// needs no default values, so it targets the current map.
        /// </summary>
        internal void pos_swap(int x, int y, string tid, int layer = 0) { // use current
            Globals.game_system.add_position_tile(Globals.game_map.map_id, x, y, layer, tid);
        }
        // swap tiles on a specific region
        internal void region_swap(int rid, string tid, int layer = 0, int map_id = 0) {
            Globals.game_system.add_region_tile(map_id, rid, layer, tid);
        }
        /// <summary>
        /// A three-argument call such as region_swap(50, tid, 2) binds to this overload and acts on
        /// the current map.
        /// </summary>
        internal void region_swap(int rid, string tid, int layer = 0) { // use current
            Globals.game_system.add_region_tile(Globals.game_map.map_id, rid, layer, tid);
        }
        // tid revert
        internal void tile_revert(string tid, int layer = 0, int map_id = 0) {
            Globals.game_system.revert_tile(map_id, layer, tid);
        }
        // pos revert
        internal void pos_revert(int x, int y, int layer = 0) {
            Globals.game_system.revert_pos(Globals.game_map.map_id, x, y, layer);
        }
        // region revert
        internal void region_revert(int rid = 0, int layer = 0, int map_id = 0) {
            Globals.game_system.revert_region(map_id, layer, rid);
        }
        internal void region_revert(int rid, int layer = 0) {
            Globals.game_system.revert_region(Globals.game_map.map_id, layer, rid);
        }
        // revert all
        internal void revert_all(int map_id) {
            Globals.game_system.revert_all(map_id);
        }
        internal void revert_all() {
            Globals.game_system.revert_all(Globals.game_map.map_id);
        }

        // YEA-PartySystem
        internal void lock_actor(int actor_id) {
            // Does nothing unless the party menu is enabled and the actor is among the battle
            // members; unlock_actor checks the same way.
            if(!YEA.PARTY.ENABLE_MENU) { return; }
            var actor = Globals.game_actors[actor_id] as Game_Actor;
            if(!Globals.game_party.battle_members.Contains(actor)) { return; }
            actor.locked = true;
        }
        internal void unlock_actor(int actor_id) {
            if(!YEA.PARTY.ENABLE_MENU) { return; }
            var actor = Globals.game_actors[actor_id] as Game_Actor;
            if(!Globals.game_party.battle_members.Contains(actor)) { return; }
            actor.locked = false;
        }
        /// <summary>
        /// Does nothing unless the party menu is enabled, formation changes are allowed and the
        /// actor is in the party. The actor is then marked required, and the party scene opens when
        /// the actor is outside the battle members.
        /// </summary>
        internal void require_actor(int actor_id) {
            if(!YEA.PARTY.ENABLE_MENU) { return; }
            if(Globals.game_system.formation_disabled) { return; }
            var actor = Globals.game_actors[actor_id] as Game_Actor;
            if(!Globals.game_party.all_members.Contains(actor)) { return; }
            actor.required = true;
            if(!Globals.game_party.battle_members.Contains(actor)) {
                call_party_menu();
            }
        }
        /// <summary>
        /// Same checks as require_actor; clears the flag, and the party scene still opens when the
        /// actor is outside the battle members.
        /// </summary>
        internal void unrequire_actor(int actor_id) {
            if(!YEA.PARTY.ENABLE_MENU) { return; }
            if(Globals.game_system.formation_disabled) { return; }
            var actor = Globals.game_actors[actor_id] as Game_Actor;
            if(!Globals.game_party.all_members.Contains(actor)) { return; }
            actor.required = false;
            if(!Globals.game_party.battle_members.Contains(actor)) {
                call_party_menu();
            }
        }
        internal void call_party_menu() {
            if(!YEA.PARTY.ENABLE_MENU) { return; }
            if(Globals.game_system.formation_disabled) { return; }
            // Pushed with call, so the current scene resumes when the party scene closes.
            SceneManager.call(new Scene_Party());
        }

        // Event scripts, looked up by name from script commands
        public void EC_000() {
            Globals.game_player.clear_path();
        }

        public void EC_001() {
            // Two particle effects anchored to this event at offset (0, 8).
            particle_effect(event_id, new[] { "fire2", "fire" }, "event", 0, 8);
        }

        public void EC_002() {
            Globals.game_system.volume_change(":sfx", -30);
            Globals.game_system.volume_change(":bgs", -20);
        }

        public void EC_003() {
            Globals.game_system.set_autodash(true);
        }

        public void EC_004() {
            SceneManager.call(new Scene_Difficulty());
        }

        public void EC_005() {
            // Fog with hue 0, opacity 50, blend type 1, zoom 1.5 and sx, sy of -2 and 1.
            setup_fog("Fog3_purple", 0, 50f, 1, 1.5f, -2, 1, true);
        }

        public void EC_006() {
            // Sets the radii that EC_007 and EC_008 use; until this runs, orbit particles sit on
            // the event itself.
            dx = 48;
            dy = 24;
        }

        public void EC_007() {
            // The phases 0, 1.5, 3.0 and 4.5 across EC_007 and EC_008 space the four colors
            // roughly a quarter turn apart.
            orbit_effect("red", 0.0);
            orbit_effect("yellow", 1.5);
        }

        public void EC_008() {
            orbit_effect("green", 3.0);
            orbit_effect("blue", 4.5);
        }

        // particles circling the event on an ellipse of dx by dy
        private void orbit_effect(string color, double phase) {
            // The angle grows by 0.1 radian per frame, so one orbit takes about 63 frames.
            // Example: at frame 10 with phase 0, dx 48 and dy 24, the angle is 1.0, ox is (int)(48
            // × 0.5403) = 25 and oy is (int)(24 × 0.8415) = 20. Each call adds effects fixed at
            // that frame's offset.
            var angle = 0.1 * Graphics.frame_count + phase;
            var ox = (int)(dx * (float)Math.Cos(angle));
            var oy = (int)(dy * (float)Math.Sin(angle));
            particle_effect(event_id, new[] { color, color, "smash" }, "event", ox, oy);
        }

        public void EC_009() {
            // EC_009 to EC_011 write one tile ID on layer 2 at three positions along row 23, and
            // EC_012 to EC_014 write a different ID to the same three positions.
            pos_swap(25, 23, "C40", 2);
        }

        public void EC_010() {
            pos_swap(26, 23, "C40", 2);
        }

        public void EC_011() {
            pos_swap(27, 23, "C40", 2);
        }

        public void EC_012() {
            pos_swap(25, 23, "A9", 2);
        }

        public void EC_013() {
            pos_swap(26, 23, "A9", 2);
        }

        public void EC_014() {
            pos_swap(27, 23, "A9", 2);
        }

        public void EC_015() {
            pos_swap(24, 19, "C47", 2);
            pos_swap(24, 18, "C47", 2);
        }

        public void EC_016() {
            pos_swap(23, 16, "C47", 2);
            pos_swap(23, 15, "C47", 2);
            pos_swap(23, 14, "C47", 2);
        }

        public void EC_017() {
            pos_swap(21, 12, "C47", 2);
            pos_swap(21, 11, "C47", 2);
        }

        public void EC_018() {
            // Three-argument calls, so each region swap applies on layer 2 of the current map.
            region_swap(50, "E8", 2);
            region_swap(51, "E16", 2);
            region_swap(52, "E5", 2);
            region_swap(53, "E13", 2);
        }

        public void EC_019() {
            region_swap(54, "E80", 2);
            region_swap(55, "E80", 2);
        }

        public void EC_020() {
            // Each number in the array is passed as the event ID that a portal effect is anchored
            // to.
            var portals = new[] { 13, 17, 16, 19, 15, 20, 37, 38, 14, 18, 39, 36 };
            foreach(var portal in portals) {
                particle_effect(portal, "portal", "event", 0, 0);
            }
        }

        public void EC_021() {
            // Sets TP to 100 for every current battle member.
            Globals.game_party.battle_members.ForEach(act => act.tp = 100f);
        }

        public void EC_022() {
            Globals.game_system.volume_change(":sfx", 80);
        }

        /// <summary>
        /// Fixed results for script conditions: beval on EB_000 gives false and on EB_001 gives
        /// true.
        /// </summary>
        public bool EB_000() {
            return false;
        }

        public bool EB_001() {
            return true;
        }

    }
}
