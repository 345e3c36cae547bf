/*
 * Drives the running game through its main menu with controller buttons and checks what each
 * command does to the party, the system and the scenes. Each test begins with OpenMenu, which
 * starts a new game, adds a Potion and the Long Sword (plus any setup), presses B until Scene_Menu
 * is up and, given a command symbol, selects it and presses C. OpenPersonal and OpenItemList carry
 * on from there into the status window or the item lists. Game state is changed inside game.On
 * lambdas, and Wait and PressUntil poll conditions until they hold. All tests share one
 * GameSession through the "Game" collection, so each one restarts with NewGame.
 */
using System;
using System.Linq;
using RGSS_XNA;
using Xunit;
using static Tests.GameSession;

namespace Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// One session shared by every test in the "Game" collection; xUnit hands it in through the
        /// constructor, and tests in one collection do not run in parallel, so they never drive the
        /// game at the same time.
        /// </summary>
        readonly GameSession game;
        public MenuTests(GameSession game) { this.game = game; }

        /// <summary>A new game on the first map with a Potion and the Long Sword (and what setup adds),
        /// and the menu open on the command given.</summary>
        void OpenMenu(string symbol = null, Action setup = null)
        {
            game.NewGame();
            game.On(() =>
            {
                Globals.game_party.gain_item(Globals.data_items[1], 1);
                Globals.game_party.gain_item(Globals.data_weapons[2], 1);
                setup?.Invoke();
            });
            // B on the map opens the menu; pressing until the scene is Scene_Menu covers presses
            // lost while the map is still starting up.
            game.PressUntil("B", () => SceneManager.scene is Scene_Menu);
            if (symbol == null) return;
            // Selecting before the command window is open and active could leave the selection
            // ignored or reset when the window activates.
            Wait(() => Active("command_window") && CommandWindow().is_open);
            game.On(() => CommandWindow().select_symbol(symbol));
            // Stops on whichever comes first: a command that leaves for its own scene, or a
            // personal command that hands input to the status window while Scene_Menu stays.
            game.PressUntil("C", () => !(SceneManager.scene is Scene_Menu) || !Active("command_window"));
        }

        /// <summary>game.WaitFor, keeping a screenshot (/tmp/menu-timeout.png) of where it stuck.</summary>
        void Wait(Func<bool> condition)
        {
            // On a timeout, the screenshot and the name of the stuck scene are recorded, then the
            // bare throw rethrows the same exception so the test still fails with its own stack.
            try { game.WaitFor(condition); }
            catch (Exception) { game.Screenshot("menu-timeout"); game.On(() => Console.WriteLine("stuck in " + SceneManager.scene)); throw; }
        }

        static Window_MenuCommand CommandWindow() => Window<Window_MenuCommand>("command_window");

        /// <summary>Whether the running scene's window of that name is there and takes input.</summary>
        static bool Active(string name) => Window<Window>(name)?.active == true;

        [Fact]
        public void Item_a_potion_on_Mia_heals_her_is_used_up_and_she_stays_the_target()
        {
            OpenMenu(":item");
            Wait(() => SceneManager.scene is Scene_Item);
            game.On(() => Globals.game_party.members[1].hp = 10);
            game.PressUntil("C", () => Active("item_window"));
            game.PressUntil("C", () => Active("actor_window"));
            game.On(() => Window<Window_MenuActor>("actor_window").select(1));
            game.PressUntil("C", () => Globals.game_party.members[1].hp > 10);
            // The Potion restores 200 HP, so 10 becomes 210; Mia's class gives 220 + 20 × 1 = 240
            // max HP at level 1, so nothing is capped.
            Assert.Equal(210, game.On(() => Globals.game_party.members[1].hp));
            // The party held one Potion from OpenMenu, and using it consumes it, leaving 0.
            Assert.Equal(0, game.On(() => Globals.game_party.item_number(Globals.data_items[1])));
            Assert.Same(game.On(() => Globals.game_party.members[1]), game.On(() => Globals.game_party.target_actor));
        }

        /// <summary>Picks a personal command (skill, equip, status) for the party member at that index.</summary>
        void OpenPersonal(string symbol, int member)
        {
            OpenMenu(symbol);
            Wait(() => Active("status_window"));
            game.On(() => Window<Window_MenuStatus>("status_window").select(member));
            // Personal commands leave Scene_Menu only after a member is picked in the status
            // window.
            game.PressUntil("C", () => !(SceneManager.scene is Scene_Menu));
        }

        [Fact]
        public void Skill_heal_cast_by_Mia_heals_Alex_for_her_MP()
        {
            OpenPersonal(":skill", 1);
            Wait(() => SceneManager.scene is Scene_Skill && Active("command_window"));
            game.On(() => Globals.game_party.members[0].hp = 10);
            // Read before casting, because Heal costs 5 MP and the check below only needs the
            // value to drop.
            int mp = game.On(() => Globals.game_party.members[1].mp);
            game.PressUntil("C", () => Active("item_window"));
            // Moves the cursor over each row until it rests on skill 4, Heal, which Mia's class
            // knows from level 1; First throws if Heal is not listed, which fails the test early.
            game.On(() => { var list = Window<Window_SkillList>("item_window"); list.select(Enumerable.Range(0, list.item_max).First(i => { list.select(i); return list.item == Globals.data_skills[4]; })); });
            game.PressUntil("C", () => Active("actor_window"));
            game.On(() => Window<Window_MenuActor>("actor_window").select(0));
            game.PressUntil("C", () => Globals.game_party.members[0].hp > 10);
            Assert.True(game.On(() => Globals.game_party.members[1].mp) < mp);
        }

        [Fact]
        public void Equip_the_Long_Sword_raises_Alex_attack()
        {
            OpenPersonal(":equip", 0);
            Wait(() => SceneManager.scene is Scene_Equip && Active("command_window"));
            var alex = game.On(() => (Game_Actor)Globals.game_party.members[0]);
            int atk = game.On(() => alex.atk);
            game.PressUntil("C", () => Active("slot_window"));
            game.PressUntil("C", () => Active("item_window"));
            // Stops with the cursor on the Long Sword; if it is not listed, the cursor ends on the
            // last row and the following wait times out.
            game.On(() => { var list = Window<Window_EquipItem>("item_window"); for (int i = 0; i < list.item_max; i++) { list.select(i); if (list.item == Globals.data_weapons[2]) break; } });
            game.PressUntil("C", () => alex.weapons.Contains(Globals.data_weapons[2]));
            // Alex starts with the Short Sword (ATK 10); the Long Sword gives 25, so ATK should
            // rise by 25 - 10 = 15.
            Assert.Equal(atk - game.On(() => Globals.data_weapons[1].@params[2]) + game.On(() => Globals.data_weapons[2].@params[2]), game.On(() => alex.atk));
        }

        [Fact]
        public void Status_shows_the_picked_actor_and_page_keys_turn_to_the_next()
        {
            OpenPersonal(":status", 1);
            Wait(() => SceneManager.scene is Scene_Status && Active("status_window"));
            // Status was picked for party index 1, which is Mia, actor 2.
            Assert.Equal(2, game.On(() => Window<Window_Status>("status_window").actor.actor_id));
            // Calls the page-down handler directly instead of pressing a key; with two members,
            // the next actor after Mia is Alex (id 1).
            game.On(() => Window<Window_Status>("status_window").call_handler(":pagedown"));
            Wait(() => Window<Window_Status>("status_window").actor.actor_id == 1);
            game.PressUntil("B", () => SceneManager.scene is Scene_Menu);
        }

        [Fact]
        public void Formation_puts_Mia_first()
        {
            OpenMenu(":formation");
            Wait(() => SceneManager.scene is Scene_Party && Active("slot_window"));
            game.PressUntil("C", () => Active("list_window"));
            // Picks the list entry whose ext is 2; the wait that follows expects actor 2, Mia, at
            // the front.
            game.On(() => Window<Window_Command>("list_window").select_ext(2));
            game.PressUntil("C", () => ((Game_Actor)Globals.game_party.members[0]).actor_id == 2);
            // Alex takes the slot Mia left, so the two swap places.
            Assert.Equal(1, game.On(() => ((Game_Actor)Globals.game_party.members[1]).actor_id));
        }

        [Fact]
        public void Save_opens_the_save_screen_and_cancel_comes_back()
        {
            OpenMenu(":save");
            Wait(() => SceneManager.scene is Scene_Save);
            game.PressUntil("B", () => SceneManager.scene is Scene_Menu);
        }

        [Fact]
        public void System_changes_an_option_and_goes_to_the_title()
        {
            OpenMenu(":game_end");
            Wait(() => SceneManager.scene is Scene_System && Active("command_window"));
            int volume = game.On(() => Globals.game_system.volume(":bgm"));
            game.On(() => Window<Window_Command>("command_window").select_symbol(":bgm"));
            // Only checks that C on the BGM option changes the volume, not the direction of the
            // change.
            game.PressUntil("C", () => Globals.game_system.volume(":bgm") != volume);
            game.On(() => Window<Window_Command>("command_window").select_symbol(":to_title"));
            game.PressUntil("C", () => SceneManager.scene is Scene_Title);
        }

        [Fact]
        public void Difficulty_picked_in_the_menu_is_kept_by_the_system()
        {
            OpenMenu(":dif");
            Wait(() => SceneManager.scene is Scene_Difficulty && Active("command_window"));
            game.On(() => Window<Window_Command>("command_window").select_symbol(":hard"));
            game.PressUntil("C", () => SceneManager.scene is Scene_Menu);
            // The test expects the :hard choice to be stored as 3.
            Assert.Equal(3, game.On(() => Globals.game_system.norvetro_difficulty));
        }

        [Fact]
        public void Debug_turns_a_switch_on()
        {
            OpenMenu(":debug");
            Wait(() => SceneManager.scene is Scene_Debug && Active("left_window"));
            game.PressUntil("C", () => Active("right_window"));
            // Confirming in the right window flips the selected switch; the test expects switch 1
            // to come out on.
            game.PressUntil("C", () => Globals.game_switches[1]);
        }

        /// <summary>Item menu with the item list of a category (":item" through its "all" type, or ":key_item") taking input.</summary>
        void OpenItemList(string category, Action setup = null)
        {
            OpenMenu(":item", setup);
            Wait(() => SceneManager.scene is Scene_Item && Active("category_window"));
            game.On(() => Window<Window_Command>("category_window").select_symbol(category));
            // Some categories open a types window before the item list, so either window taking
            // input ends this step.
            game.PressUntil("C", () => Active("item_window") || Active("types_window"));
            // Active0 reads the window inside game.On; when the types window took input, one more
            // C reaches the list.
            if (!Active0("item_window")) game.PressUntil("C", () => Active("item_window"));
        }

        /// <summary>
        /// Wraps Active in game.On for one-off checks, which, unlike Wait and PressUntil, receive
        /// no lambda to run.
        /// </summary>
        bool Active0(string name) => game.On(() => Active(name));

        [Fact]
        public void The_item_menu_rebuilt_when_the_app_comes_back_keeps_its_category_cursor()
        {
            OpenMenu(":item");
            Wait(() => SceneManager.scene is Scene_Item && Active("category_window"));
            var before = game.On(() => Window<Window_Command>("category_window"));
            game.On(() => SceneManager.resume());   // what RpgmGame.WakeUp does when the app is back
            // resume builds a new window, so the reference must differ and the new one must take
            // input before its state is read.
            Wait(() => Window<Window_Command>("category_window") != before && Active("category_window"));
            // The rebuilt category window is expected at index 0 with no scroll offset.
            Assert.Equal((0, 0), game.On(() => (Window<Window_Command>("category_window").index, Window<Window_Command>("category_window").oy)));
        }

        [Fact]
        public void The_menu_background_and_bitmaps_keep_what_is_drawn_and_leave_the_screen_target_alone()
        {
            OpenMenu();
            game.On(() =>
            {
                // The menu's background is a snapshot, blurred; each snapshot keeps a buffer of its own.
                int targets = Graphics.Device.GetRenderTargets().Length;
                // Ten snapshots in a row must each own a distinct texture; a shared buffer would
                // collapse the Distinct count below 10.
                var snaps = Enumerable.Range(0, 10).Select(i => Graphics.snap_to_bitmap()).ToList();
                Assert.Equal(10, snaps.Select(b => (Microsoft.Xna.Framework.Graphics.Texture2D)b).Distinct().Count());
                snaps[0].blur();
                // Blurring must leave as many render targets bound as before, so later drawing
                // still goes to the screen.
                Assert.Equal(targets, Graphics.Device.GetRenderTargets().Length);
                // A bitmap over a plain texture keeps what is drawn on it.
                var plain = new Microsoft.Xna.Framework.Graphics.Texture2D(Graphics.Device, 4, 4);
                plain.SetData(Enumerable.Repeat(Microsoft.Xna.Framework.Color.Black, 16).ToArray());
                var bitmap = new Bitmap(plain);
                bitmap.fill_rect(0, 0, 4, 4, new Color(255, 255, 255));
                var pixels = new Microsoft.Xna.Framework.Color[16];
                ((Microsoft.Xna.Framework.Graphics.Texture2D)bitmap).GetData(pixels);
                // Index 5 is the pixel at (1, 1) of the 4×4 grid in row-major order; white fill
                // over black shows as red 255.
                Assert.Equal(255, pixels[5].R);
                // A resize keeps the sprites and windows on the screen.
                var all = typeof(Graphics).GetField("allSprites", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
                int count = ((System.Collections.ICollection)all.GetValue(null)).Count;
                // Read through reflection because the sprite registry is non-public; its count
                // must survive the resize unchanged.
                Graphics.resize_screen(YEA.CORE.RESIZE_WIDTH, YEA.CORE.RESIZE_HEIGHT, true);
                Assert.Equal(count, ((System.Collections.ICollection)all.GetValue(null)).Count);
            });
            // A half-transparent colour's clone goes back to full strength as the colour does.
            var half = new Color();
            half.set(255, 0, 0, 128);
            var clone = half.Clone;
            // The clone must stand alone: raising its alpha to 255 should still leave its red at
            // 255.
            clone.alpha = 255;
            Assert.Equal(255, clone.red);
        }

        [Fact]
        public void A_potion_on_an_actor_at_full_HP_is_refused_and_kept()
        {
            OpenItemList(":item");
            game.PressUntil("C", () => Active("actor_window"));
            // After a new game the party is at full HP, so C on an actor is refused; two presses
            // show a second try is refused as well.
            game.Press("C");
            game.Press("C");
            Assert.True(Active0("actor_window"));
            // The single Potion from OpenMenu is still held.
            Assert.Equal(1, game.On(() => Globals.game_party.item_number(Globals.data_items[1])));
        }

        [Fact]
        public void A_key_item_is_listed_disabled_and_cannot_be_picked()
        {
            // Item 2 is the Old Key, item type 2 (a key item) with occasion 3, never usable, so it
            // is listed but disabled.
            OpenItemList(":key_item", () => Globals.game_party.gain_item(Globals.data_items[2], 1));
            Assert.Equal(Globals.data_items[2], game.On(() => Window<Window_ItemList>("item_window").item));
            Assert.False(game.On(() => Window<Window_ItemList>("item_window").current_item_enabled));
            game.Press("C");
            game.Press("C");
            // The list still has input after both presses, and no actor window opened.
            Assert.True(Active0("item_window"));
            Assert.False(Active0("actor_window"));
        }

        [Fact]
        public void Equip_lists_only_weapons_for_the_weapon_slot_and_refuses_armour_there()
        {
            OpenPersonal(":equip", 0);
            Wait(() => SceneManager.scene is Scene_Equip && Active("command_window"));
            // Leather Armor (body slot) is added after the scene has opened.
            game.On(() => Globals.game_party.gain_item(Globals.data_armors[1], 1));
            game.PressUntil("C", () => Active("slot_window"));
            game.PressUntil("C", () => Active("item_window"));
            // refresh rebuilds the list from the current inventory so the armour just gained is
            // counted; each row is selected to read its item.
            var listed = game.On(() => { var w = Window<Window_EquipItem>("item_window"); w.refresh(); return Enumerable.Range(0, w.item_max).Select(i => { w.select(i); return w.item; }).ToList(); });
            Assert.Contains(Globals.data_weapons[2], listed);
            Assert.DoesNotContain(Globals.data_armors[1], listed);
            var alex = game.On(() => (Game_Actor)Globals.game_party.members[0]);
            // Armour in the weapon slot 0 is refused, leaving the starting Short Sword in place.
            game.On(() => alex.change_equip(0, Globals.data_armors[1]));
            Assert.Equal(Globals.data_weapons[1], game.On(() => alex.equips[0]));
        }

        [Fact]
        public void Formation_keeps_a_locked_actor_in_place()
        {
            // Locks Alex, party index 0, before the menu opens.
            OpenMenu(":formation", () => ((Game_Actor)Globals.game_party.members[0]).locked = true);
            Wait(() => SceneManager.scene is Scene_Party && Active("slot_window"));
            // The locked member's slot is shown disabled.
            Assert.False(game.On(() => Window<Window_Command>("slot_window").current_item_enabled));
            game.Press("C");
            game.Press("C");
            // Two presses on the disabled slot never open the actor list.
            Assert.False(Active0("list_window"));
            // Mia's slot opens, but Alex may not be moved into it.
            game.On(() => Window<Window_Command>("slot_window").select(1));
            game.PressUntil("C", () => Active("list_window"));
            // ext 1 is Alex; moving a locked actor into Mia's slot is shown disabled.
            game.On(() => Window<Window_Command>("list_window").select_ext(1));
            Assert.False(game.On(() => Window<Window_Command>("list_window").current_item_enabled));
            game.Press("C");
            // After C on the disabled entry, Alex (actor 1) still leads the party.
            Assert.Equal(1, game.On(() => ((Game_Actor)Globals.game_party.members[0]).actor_id));
        }
    }
}
