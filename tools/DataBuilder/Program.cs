// The readable source of the game's database. Every record is built here with the game's own RPG
// classes and written with their own binary_write through GenericsPlus's IOExtensions, in the
// layout DataManager.load_normal_database and Game_Map.setup read back: Data/<Name>.bin holds an
// array (index 0 empty, ids used as indexes) or, for System, one object; MapData/Map###.bin one Map.
// Usage: dotnet DataBuilder.dll <Content folder> [<Content folder> ...]
//
// The game: a village (map 1) whose people reach every scene, and a field (map 2) with random
// encounters in its east half (region 1) and a demon whose event battle can only be lost.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GenericsPlus;
using RGSS_XNA;
using RPG;

static class Program
{
  static string[] outs;

  static int Main(string[] args)
  {
    if (args.Length == 0) { System.Console.Error.WriteLine("usage: DataBuilder <Content folder> ..."); return 1; }
    outs = args;
    Save("Data/Actors", bw => IOExtensions.Write(bw, Actors()));
    Save("Data/Classes", bw => IOExtensions.Write(bw, Classes()));
    Save("Data/Skills", bw => IOExtensions.Write(bw, Skills()));
    Save("Data/Items", bw => IOExtensions.Write(bw, Items()));
    Save("Data/Weapons", bw => IOExtensions.Write(bw, Weapons()));
    Save("Data/Armors", bw => IOExtensions.Write(bw, Armors()));
    Save("Data/Enemies", bw => IOExtensions.Write(bw, Enemies()));
    Save("Data/Troops", bw => IOExtensions.Write(bw, Troops()));
    Save("Data/States", bw => IOExtensions.Write(bw, States()));
    Save("Data/Animations", bw => IOExtensions.Write(bw, Animations()));
    Save("Data/Tilesets", bw => IOExtensions.Write(bw, Tilesets()));
    Save("Data/CommonEvents", bw => IOExtensions.Write(bw, CommonEvents()));
    Save("Data/MapInfos", bw => IOExtensions.Write(bw, MapTree()));
    Save("Data/System", bw => IOExtensions.Write(bw, SystemData()));
    Save("MapData/Map001", bw => IOExtensions.Write(bw, Village()));
    Save("MapData/Map002", bw => IOExtensions.Write(bw, Field()));
    return 0;
  }

  static void Save(string name, System.Action<BinaryWriter> write)
  {
    foreach (var dir in outs)
    {
      var path = Path.Combine(dir, name + ".bin");
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      using (var bw = new BinaryWriter(File.Create(path))) write(bw);
    }
  }

  // ---- shared pieces ----------------------------------------------------------------------

  static T Named<T>(T o, int id, string name, int icon, string description) where T : BaseItem
  {
    o.id = id; o.name = name; o.icon_index = icon; o.description = description;
    return o;
  }
  static BaseItem.Feature F(int code, int data_id, float value = 0) { return new BaseItem.Feature(code, data_id, value); }
  static UsableItem.Effect Ef(int code, int data_id, float value1, float value2 = 0)
  {
    return new UsableItem.Effect { code = code, data_id = data_id, value1 = value1, value2 = value2 };
  }
  // formula names a Damage.FO_### method (Damage.eval looks it up by name).
  static Damage Dmg(int type, int element_id, string formula, int variance = 20, bool critical = false)
  {
    return new Damage { type = type, element_id = element_id, formula = formula, variance = variance, critical = critical };
  }
  // Parameter order everywhere: MHP, MMP, ATK, DEF, MAT, MDF, AGI, LUK.
  static int[] P(params int[] values) { return values; }

  // ---- actors and classes -----------------------------------------------------------------

  // equips: weapon, shield, head, body, accessory (Game_Actor.init_equips, slot i = etype i).
  static Actor[] Actors()
  {
    return new[] { null,
      Hero(1, "Alex", "Swordsman", 1, 0, 1, 0, 0, 1, 0),
      Hero(2, "Mia", "Mage", 2, 1, 1, 2, 0, 0, 0) };
  }
  static Actor Hero(int id, string name, string nickname, int class_id, int index, params int[] equips)
  {
    var a = Named(new Actor(), id, name, 0, name + " the " + nickname + ".");
    a.nickname = nickname; a.class_id = class_id; a.initial_level = 1; a.max_level = 99;
    a.character_name = "Actor1"; a.character_index = index; a.face_name = "Actor1"; a.face_index = index;
    a.equips = new RList<int>(equips);
    return a;
  }

  // Each parameter at level L is base + step * L; the first skill is known at level 1, the second
  // comes at level 2 (one won battle).
  static Class[] Classes()
  {
    return new[] { null,
      Job(1, "Swordsman", P(300, 30, 20, 15, 12, 12, 20, 15), P(30, 5, 3, 2, 2, 2, 2, 1), 3, 4),
      Job(2, "Mage", P(220, 60, 14, 10, 22, 18, 18, 15), P(20, 8, 2, 1, 3, 2, 2, 1), 4, 3) };
  }
  static Class Job(int id, string name, int[] base_, int[] step, int skill1, int skill2)
  {
    var c = Named(new Class(), id, name, 0, "");
    c.exp_params = new[] { 30, 20, 30, 30 };
    for (int p = 0; p < 8; p++)
      for (int level = 1; level < 100; level++) c.@params[p, level] = base_[p] + step[p] * level;
    // Target rate 1, hit 95 %, evasion 5 %, critical 4 %; skill type 1; weapon type 1; armour types 1, 2.
    c.features = new RList<BaseItem.Feature> { F(23, 0, 1), F(22, 0, 0.95f), F(22, 1, 0.05f), F(22, 2, 0.04f),
      F(41, 1), F(51, 1), F(52, 1), F(52, 2) };
    c.learnings = new RList<Learning> { new Learning { level = 1, skill_id = skill1 }, new Learning { level = 2, skill_id = skill2 } };
    return c;
  }

  // ---- skills, items, equipment -----------------------------------------------------------

  // Skill 1 is the normal attack and 2 is guard (attack_skill_id, guard_skill_id). Scope 1 one
  // enemy, 7 one ally, 11 the user; occasion 0 always, 1 battle; hit type 0 certain, 1 physical,
  // 2 magical; animation -1 uses the attacker's (weapon, or an enemy's <atk ani 1> note).
  static Skill[] Skills()
  {
    return new[] { null,
      Sk(1, "Attack", 116, "", 0, 0, 1, 1, 0, 1, -1, " attacks!", Dmg(1, -1, "FO_000", 20, true), Ef(21, 0, 1)),
      Sk(2, "Guard", 139, "", 0, 0, 11, 1, 2000, 0, 0, " guards.", Dmg(0, 0, "0"), Ef(21, 3, 1)),
      Sk(3, "Fire", 96, "Fire damage to one enemy.", 1, 5, 1, 1, 0, 2, 1, " casts Fire!", Dmg(1, 2, "FO_040")),
      Sk(4, "Heal", 112, "Restores the HP of one ally.", 1, 5, 7, 0, 0, 0, 1, " casts Heal!", Dmg(3, 0, "FO_006", 0)) };
  }
  static Skill Sk(int id, string name, int icon, string description, int stype, int mp, int scope, int occasion,
    int speed, int hit_type, int animation, string message, Damage damage, params UsableItem.Effect[] effects)
  {
    var s = Named(new Skill(), id, name, icon, description);
    s.stype_id = stype; s.mp_cost = mp; s.scope = scope; s.occasion = occasion; s.speed = speed;
    s.hit_type = hit_type; s.animation_id = animation; s.message1 = message; s.damage = damage; s.effects = effects;
    return s;
  }

  // Item type 1 normal, 2 key item (Item.key_item); occasion 3 never.
  static Item[] Items()
  {
    return new[] { null,
      It(1, "Potion", 192, "Restores 200 HP.", 1, 50, true, 7, 0, Ef(11, 0, 0, 200)),
      It(2, "Old Key", 243, "A rusty key from the village.", 2, 0, false, 0, 3) };
  }
  static Item It(int id, string name, int icon, string description, int itype, int price, bool consumable,
    int scope, int occasion, params UsableItem.Effect[] effects)
  {
    var i = Named(new Item(), id, name, icon, description);
    i.itype_id = itype; i.price = price; i.consumable = consumable; i.scope = scope; i.occasion = occasion; i.effects = effects;
    return i;
  }

  // new Weapon() holds attack element 1 and hit + 0; new Armor() evasion + 0.
  static Weapon[] Weapons()
  {
    return new[] { null,
      Wp(1, "Short Sword", 147, "A light blade.", 100, 10),
      Wp(2, "Long Sword", 148, "A heavy blade.", 250, 25) };
  }
  static Weapon Wp(int id, string name, int icon, string description, int price, int atk)
  {
    var w = Named(new Weapon(), id, name, icon, description);
    w.wtype_id = 1; w.etype_id = 0; w.price = price; w.animation_id = 1; w.@params = P(0, 0, atk, 0, 0, 0, 0, 0);
    return w;
  }
  // etype 1 shield, 3 body.
  static Armor[] Armors()
  {
    return new[] { null,
      Ar(1, "Leather Armor", 170, "Light body armour.", 1, 3, 80, 10),
      Ar(2, "Wooden Shield", 160, "A plain shield.", 2, 1, 60, 5) };
  }
  static Armor Ar(int id, string name, int icon, string description, int atype, int etype, int price, int def)
  {
    var a = Named(new Armor(), id, name, icon, description);
    a.atype_id = atype; a.etype_id = etype; a.price = price; a.@params = P(0, 0, 0, def, 0, 0, 0, 0);
    return a;
  }

  // ---- states, enemies, troops, animation -------------------------------------------------

  // State 1 is death (death_state_id). Restriction 4 cannot move; removal timing 2 turn end.
  static State[] States()
  {
    return new[] { null,
      St(1, "Knockout", 1, 4, 100, false, 0, 0, 0, " has fallen!", " is slain!", " revives!"),
      St(2, "Poison", 17, 0, 50, true, 2, 3, 5, " is poisoned!", " is poisoned!", " is no longer poisoned.", F(22, 7, -0.1f)),
      St(3, "Guard", 0, 0, 0, true, 2, 1, 1, "", "", "", F(62, 1)) };
  }
  static State St(int id, string name, int icon, int restriction, int priority, bool battle_end, int timing,
    int min_turns, int max_turns, string message1, string message2, string message4, params BaseItem.Feature[] features)
  {
    var s = Named(new State(), id, name, icon, "");
    s.restriction = restriction; s.priority = priority; s.remove_at_battle_end = battle_end;
    s.auto_removal_timing = timing; s.min_turns = min_turns; s.max_turns = max_turns;
    s.message1 = message1; s.message2 = message2; s.message3 = ""; s.message4 = message4;
    s.features = new RList<BaseItem.Feature>(features);
    return s;
  }

  // The party (two heroes, about 30 attack) fells slime and bat in a hit each; one such battle
  // (120 exp) takes both heroes to level 2. The demon cannot be beaten.
  static Enemy[] Enemies()
  {
    return new[] { null,
      Foe(1, "Slime", "Slime", P(60, 0, 18, 5, 5, 5, 10, 5), 60, 20, new Enemy.Drop_item { kind = 1, data_id = 1, denominator = 1 }),
      Foe(2, "Bat", "Bat", P(50, 0, 20, 4, 5, 5, 25, 5), 60, 25, null, F(32, 2, 0.3f)),
      Foe(3, "Demon", "Bat", P(9999, 100, 250, 200, 100, 200, 60, 50), 1000, 1000, null) };
  }
  static Enemy Foe(int id, string name, string battler, int[] @params, int exp, int gold, Enemy.Drop_item drop,
    params BaseItem.Feature[] features)
  {
    var e = Named(new Enemy(), id, name, 0, "");   // new Enemy(): hit 95 %, evasion 5 %, attack element 1
    e.battler_name = battler; e.@params = @params; e.exp = exp; e.gold = gold;
    if (drop != null) e.drop_items.Add(drop);
    e.actions.Add(new Enemy.Action { kind = 0, skill_id = 1, rating = 5 });
    e.features.AddRange(features);
    e.note = "<atk ani 1: 1>";   // Enemy.load_notetags_abe would otherwise pick animation 36
    return e;
  }

  static Troop[] Troops()
  {
    return new[] { null,
      Tr(1, "Slime, Bat", Mem(1, 380, 420), Mem(2, 580, 400)),
      Tr(2, "Demon", Mem(3, 480, 440)) };
  }
  static Troop Tr(int id, string name, params Member[] members)
  {
    return new Troop { id = id, name = name, members = members, pages = new[] { new Page { list = List() } } };
  }
  static Member Mem(int enemy_id, int x, int y) { return new Member { enemy_id = enemy_id, x = x, y = y }; }

  // Animation 1 plays cells 0-3 of Graphics/Animations/Attack1 (192-px cells, 5 a row) with a hit
  // sound and a flash on the target.
  static Animation[] Animations()
  {
    var a = new Animation { id = 1, name = "Hit", animation1_name = "Attack1", position = 1, frame_max = 4 };
    a.frames = Enumerable.Range(0, 4).Select(Cell).ToArray();
    a.timings = new[] { new Timing { frame = 0, se = new SE("Attack3", 80, 100), flash_scope = 1,
      flash_color = new Color(255, 255, 255, 160), flash_duration = 3 } };
    return new[] { null, a };
  }
  // One cell: pattern, x, y, zoom %, angle, mirror, opacity, blend (Sprite_Base.animation_set_sprites).
  static Frame Cell(int pattern)
  {
    var t = new Table(1, 8);
    var v = P(pattern, 0, 0, 100, 0, 0, 255, 1);
    for (int k = 0; k < 8; k++) t[0, k] = v[k];
    return new Frame { cell_max = 1, cell_data = t };
  }

  // ---- tileset and maps -------------------------------------------------------------------

  // Tile ids (Tilemap): A1 2048-2815, A2 2816-4351, B 0-255; autotile shape 0 is a full tile.
  const int Water = 2048, Grass = 2816, Wall = 1, Rock = 2;

  static Tileset[] Tilesets()
  {
    var t = new Tileset { id = 1, mode = 1, name = "World" };   // flags: A1 blocks, A2 passes, B 0 is the star
    t.tileset_names = new RList<string> { "World_A1", "World_A2", "", "", "", "World_B", "", "", "" };
    t.flags.sizex = 8192; t.flags.sizey = 1; t.flags.sizez = 1;   // read as flags[id] and flags[id, 0, 0]
    t.flags[Wall] = 0x0f; t.flags[Rock] = 0x0f;                   // blocked in all four directions
    return new[] { null, t };
  }

  // Common event 1 (called by the village healer): a message, then Recover All for the party.
  static CommonEvent[] CommonEvents()
  {
    return new[] { null, new CommonEvent { id = 1, name = "Rest", trigger = 0, switch_id = 1,
      list = List(Say(0, "", 0, "You rest a while. The party is fully healed."), C(314, 0, 0, 0)) } };
  }

  static MapInfos[] MapTree()
  {
    return new[] { null, new MapInfos { name = "Village", order = 1 }, new MapInfos { name = "Field", order = 2 } };
  }

  // Map cells: '.' grass, '#' wall, 'o' rock, '~' water, ',' grass in region 1.
  static Map Layout(string display_name, Encounter[] encounters, string[] rows, params Event[] events)
  {
    int w = rows[0].Length, h = rows.Length;
    var m = new Map { display_name = display_name, tileset_id = 1, width = w, height = h,
      specify_battleback = true, battleback1_name = "Grassland", battleback2_name = "Grassland",
      autoplay_bgm = true, bgm = new BGM("Theme1", 100, 100), bgs = new BGS(),
      encounter_list = encounters, encounter_step = 20 };
    m.data = new Table(w * h * 4) { sizex = w, sizey = h, sizez = 4 };   // layers 0-2 tiles, 3 shadow | region << 8
    for (int y = 0; y < h; y++)
    {
      if (rows[y].Length != w) throw new System.Exception(display_name + ": row " + y + " is not " + w + " wide");
      for (int x = 0; x < w; x++)
      {
        char c = rows[y][x];
        m.data[x, y, 0] = c == '~' ? Water : Grass;
        m.data[x, y, 2] = c == '#' ? Wall : c == 'o' ? Rock : 0;
        m.data[x, y, 3] = c == ',' ? 1 << 8 : 0;
      }
    }
    foreach (var e in events) m.events[e.id] = e;
    return m;
  }

  // Map 1. People (all talked to with the confirm button) stand at row 4 and row 14; the east
  // edge at (28, 9) leads to the field.
  static Map Village()
  {
    return Layout("Village", new Encounter[0], new[] {
      "##############################",
      "#............................#",
      "#............................#",
      "#............................#",
      "#............................#",
      "#............................#",
      "#............................#",
      "#............................#",
      "#............................#",
      "#..o.........................#",
      "#..o.........................#",
      "#............................#",
      "#..................~~~~~.....#",
      "#..................~~~~~.....#",
      "#..................~~~~~.....#",
      "#..................~~~~~.....#",
      "#........................o...#",
      "#............................#",
      "#............................#",
      "##############################" },
      Ev(1, "Guide", 6, 4, "Actor1", 2, 0,
        C(111, 0, 0, 1, 0),                                    // if switch 1 is ON
          Say(1, "Actor1", 2, "Good luck out in the field!"), C(0, 1),
        C(411, 0),
          Say(1, "Actor1", 2, "Welcome to the village!", "Would you like a little help?"),
          C(102, 1, Choices("Yes", "No"), 2),                  // cancel picks choice 2
          C(402, 1, 0, "Yes"),
            Say(2, "Actor1", 2, "Take 100 G, two potions and this old key."),
            C(125, 2, 0, 0, 100),                              // gold + 100
            C(126, 2, 1, 0, 0, 2),                             // item 1 + 2
            C(126, 2, 2, 0, 0, 1),                             // item 2 + 1
            C(121, 2, 1, 1, 0),                                // switch 1 ON
            C(0, 2),
          C(402, 1, 1, "No"),
            Say(2, "Actor1", 2, "Come back any time."), C(0, 2),
          C(404, 1), C(0, 1),
        C(412, 0)),
      Ev(2, "Counter", 10, 4, "Actor1", 3, 0,
        Say(0, "", 0, "Think of a number from 0 to 99."),
        C(103, 0, 1, 2),                                       // into variable 1, two digits
        C(122, 0, 2, 2, 1, 0, 1),                              // variable 2 += 1
        C(111, 0, 1, 1, 0, 50, 1),                             // if variable 1 >= 50
          Say(1, "", 0, "\\V[1]? That is a big number."), C(0, 1),
        C(411, 0),
          Say(1, "", 0, "\\V[1]? That is a small number."), C(0, 1),
        C(412, 0)),
      Ev(3, "Healer", 14, 4, "Actor1", 4, 0, Say(0, "Actor1", 4, "You look tired. Rest here."), C(117, 0, 1)),
      Ev(4, "Merchant", 18, 4, "Actor1", 5, 0, Say(0, "Actor1", 5, "Welcome to my shop!"),
        C(302, 0, 0, 1, 0, 0, false),                          // goods: kind (0 item, 1 weapon, 2 armour), id,
        C(605, 0, 1, 1, 0, 0), C(605, 0, 1, 2, 0, 0),          // 0 = database price, price; buying and selling
        C(605, 0, 2, 1, 0, 0), C(605, 0, 2, 2, 0, 0)),
      Ev(5, "Scribe", 22, 4, "Actor1", 6, 0, Say(0, "Actor1", 6, "Tell me your name."), C(303, 0, 1, 8)),
      Ev(6, "Sage", 6, 14, "Actor1", 7, 0, Say(0, "Actor1", 7, "How hard should your battles be?"),
        C(355, 0, "EC_004")),                                  // Game_Interpreter.EC_004: Scene_Difficulty
      Ev(7, "Crystal", 10, 14, "Actor1", 6, 0, Say(0, "", 0, "A crystal glows. Record your journey?"), C(352, 0)),
      Ev(8, "Butler", 14, 14, "Actor1", 5, 0, Say(0, "Actor1", 5, "Let me open your menu."), C(351, 0)),
      Ev(9, "To Field", 28, 9, "", 0, 1, C(201, 0, 0, 2, 2, 9, 6, 0)));
  }

  // Map 2. Random encounters (troop 1) only in region 1, the east part; the demon (troop 2, no
  // escape, no losing: game over) waits in the west; (1, 9) leads back.
  static Map Field()
  {
    var rows = new string[20];
    for (int y = 0; y < 20; y++)
      rows[y] = y == 0 || y == 19 ? new string('#', 30)
        : y == 6 ? "#..........." + ",,,,,,,,oo,,,,,,," + "#"
        : "#..........." + new string(',', 17) + "#";
    return Layout("Field", new[] { new Encounter { troop_id = 1, weight = 10, region_set = new[] { 1 } } }, rows,
      Ev(1, "To Village", 1, 9, "", 0, 1, C(201, 0, 0, 1, 27, 9, 4, 0)),
      Ev(2, "Demon", 7, 4, "Evil", 0, 0, Say(0, "", 0, "You dare to disturb me?"), C(301, 0, 0, 2, false, false)));
  }

  // ---- events -----------------------------------------------------------------------------

  // One page, no conditions, standing still. Trigger 0 confirm button, 1 player touch; a page with
  // a graphic stands with the characters, one without lies below them.
  static Event Ev(int id, string name, int x, int y, string character, int index, int trigger, params object[] commands)
  {
    var page = new Event.Page { trigger = trigger, priority_type = character == "" ? 0 : 1, list = List(commands) };
    page.graphic = new Event.Page.Graphic { character_name = character, character_index = index, direction = 2, pattern = 1 };
    return new Event { id = id, name = name, x = x, y = y, pages = new RList<Event.Page> { page } };
  }

  // A command list from commands and Say blocks, closed by the code 0 the interpreter stops at.
  static RList<EventCommand> List(params object[] parts)
  {
    var list = new RList<EventCommand>();
    foreach (var p in parts)
      if (p is EventCommand c) list.Add(c); else list.AddRange((IEnumerable<EventCommand>)p);
    list.Add(C(0, 0));
    return list;
  }

  // Show Text: 101 (face, face index, background 0 window, position 2 bottom), one 401 a line.
  static IEnumerable<EventCommand> Say(int indent, string face, int face_index, params string[] lines)
  {
    yield return C(101, indent, face, face_index, 0, 2);
    foreach (var line in lines) yield return C(401, indent, line);
  }

  static RList<string> Choices(params string[] choices) { return new RList<string>(choices); }

  // An event command: each parameter goes to its typed list and its type code to types, in order,
  // so EventCommand.DigestParameters rebuilds parameters as given (0 int, 2 string, 3 bool, 8 list).
  static EventCommand C(int code, int indent, params object[] ps)
  {
    var c = new EventCommand { code = code, indent = indent };
    var types = new List<int>();
    foreach (var p in ps)
      switch (p)
      {
        case int i: c.ints.Add(i); types.Add(0); break;
        case string s: c.strings.Add(s); types.Add(2); break;
        case bool b: c.bools.Add(b); types.Add(3); break;
        case RList<string> a: c.arrays.Add(a); types.Add(8); break;
        default: throw new System.ArgumentException("parameter type " + p.GetType());
      }
    c.types = types.ToArray();
    return c;
  }

  // ---- system -----------------------------------------------------------------------------

  static RPG.System SystemData()
  {
    var s = new RPG.System
    {
      game_title = "Undefeated", version_id = 1, japanese = false, party_members = P(1, 2), currency_unit = "G",
      elements = new[] { "", "Physical", "Fire" }, skill_types = new[] { "", "Magic" }, weapon_types = new[] { "", "Sword" },
      armor_types = new[] { "", "Light Armor", "Shield" },
      switches = new[] { "", "Gift given" }, variables = new[] { "", "Number", "Visits" },
      boat = new RPG.System.Vehicle(), ship = new RPG.System.Vehicle(), airship = new RPG.System.Vehicle(),
      title1_name = "Title", title2_name = "Title", opt_draw_title = true, opt_followers = true, opt_display_tp = true,
      title_bgm = new BGM("Theme1", 100, 100), battle_bgm = new BGM("Battle1", 100, 100),
      battle_end_me = new ME { name = "Victory1", volume = 100, pitch = 100 },
      gameover_me = new ME { name = "Gameover1", volume = 100, pitch = 100 },
      // Sound's order: cursor, ok, cancel, buzzer, equip, save, load, battle start, escape,
      // enemy attack, enemy damage, enemy collapse, boss collapse 1, 2, actor damage, actor
      // collapse, recovery, miss, evasion, magic evasion, reflection, shop, use item, use skill.
      sounds = new[] { "Cursor1", "Decision1", "Cancel1", "Buzzer1", "Equip1", "Save", "Load", "Battle1", "Escape",
        "Attack3", "Damage3", "Collapse1", "Collapse1", "Collapse1", "Damage3", "Collapse1",
        "Recovery", "Buzzer1", "Escape", "Escape", "Escape", "Shop", "Item3", "Item3" }.Select(n => new SE(n, 80, 100)).ToArray(),
      test_battlers = new[] {
        new RPG.System.TestBattler { actor_id = 1, level = 1, equips = P(1, 0, 0, 1, 0) },
        new RPG.System.TestBattler { actor_id = 2, level = 1, equips = P(1, 2, 0, 0, 0) } },
      test_troop_id = 1, start_map_id = 1, start_x = 14, start_y = 9,
      terms = new RPG.System.Terms
      {
        basic = new[] { "Level", "Lv", "HP", "HP", "MP", "MP", "TP", "TP" },
        @params = new[] { "Max HP", "Max MP", "Attack", "Defense", "M.Attack", "M.Defense", "Agility", "Luck" },
        etypes = new[] { "Weapon", "Shield", "Head", "Body", "Accessory" },
        // Vocab.command: 0-10 battle and menu, 11 unused, 12-17 item and equip, 18-22 title and end.
        commands = new[] { "Fight", "Escape", "Attack", "Guard", "Item", "Skill", "Equip", "Status", "Formation",
          "Save", "Game End", "", "Weapons", "Armor", "Key Items", "Change Equip", "Optimize", "Remove All",
          "New Game", "Continue", "Shut Down", "To Title", "Cancel" },
      },
      battleback1_name = "Grassland", battleback2_name = "Grassland", edit_map_id = 1,
    };
    s.window_tone = new Tone(0, 0, 0, 0);
    return s;
  }
}
