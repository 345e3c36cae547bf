/*
 * Holds an enemy's database record on top of BaseItem: battler graphic, parameter array,
 * experience, gold, drop items and action patterns. These are serialized after the base fields,
 * with every variable-length part written as an Int32 count followed by its entries. Three note
 * parsers fill display settings that are not serialized: load_notetags_etin builds the hide and
 * show info lists, load_notetags_abe sets the two attack animation IDs, and load_notetags_ehpb
 * sets HP gauge visibility and colours. The nested Action and Drop_item types each read and write
 * a fixed set of fields.
 */
using System;
using RGSS_XNA;
using GenericsPlus;
using System.IO;

namespace RPG {
  public class Enemy:BaseItem
	{
		public String battler_name = "";                   // battler files
    public int battler_hue;                         // battler Hue
    public int[] @params = new int[0];              // parameter
    public int exp;                                 // possessed experience point
    public int gold;                                // Possesses gold
    public RList<Drop_item> drop_items = new RList<Drop_item>();   // Drop Item
    public RList<Action> actions = new RList<Action>();
    public int atk_animation_id1;
    public int atk_animation_id2;
    /// <summary>
    /// This constructor skips the defaults set by Enemy(), so only the field initializers apply
    /// before binary_read runs.
    /// </summary>
    public Enemy(BinaryReader br) { binary_read(br); }
    public override void binary_read(BinaryReader br)
    {
      base.binary_read(br);
      battler_name = br.ReadString();
      battler_hue = br.ReadInt32();
      // An Int32 count precedes the parameter values, so the default record writes 8 followed by
      // its eight values.
      int values = br.ReadInt32();
      @params = new int[values];
      for (int i = 0; i < values; i++)@params[i] = br.ReadInt32();
      exp = br.ReadInt32();
      gold = br.ReadInt32();
      values = br.ReadInt32();
      drop_items = new RList<Drop_item>(values);
      for (int i = 0; i < values; i++)drop_items.Add(new Drop_item(br));
      values = br.ReadInt32();
      actions = new RList<Action>(values);
      for (int i = 0; i < values; i++) actions.Add(new Action(br));
    }
    public override void binary_write(BinaryWriter bw)
    {
      base.binary_write(bw);
      bw.Write(battler_name);
      bw.Write(battler_hue);
      bw.Write(@params.Length);
      for(int i = 0; i < @params.Length; i++)bw.Write(@params[i]);
      bw.Write(exp);
      bw.Write(gold);
      bw.Write(drop_items.Count);
      for (int i = 0; i < drop_items.Count; i++)drop_items[i].binary_write(bw);
      bw.Write(actions.Count);
      for (int i = 0; i < actions.Count; i++)actions[i].binary_write(bw);
    }
    public Enemy()
    {
      battler_name = "";
      battler_hue = 0;
      @params = new int[] { 100, 0, 10, 10, 10, 10, 10, 10 };
      exp = 0;
      gold = 0;
      drop_items = new RList<Drop_item>();
      actions = new RList<Action>();
      // The default enemy gets three features appended to the list created by BaseItem.
      features.Add(new Feature(22, 0, 0.95f));
      features.Add(new Feature(22, 1, 0.05f));
      features.Add(new Feature(31, 1, 0f));
    }
    internal override void load_notetags_etin()
    {
      // Both lists are recreated on each call, so values from an earlier note are not carried
      // over.
      hide_info = new RList<String>();
      show_info = new RList<String>();
      GM.split(note, "[\\r\\n]+").each(delegate(String line)
      {
        line.regfun("<(?:HIDE_INFO|hide info):[ ](.*)>", delegate(String[] f)
        {
          // The tag value is upper-cased before matching, so "param", "Parameter" and "PARAMETERS"
          // all map to ":param"; unknown words are ignored.
          switch (f[1].upcase())
          {
            case "PARAM":
            case "PARAMETER":
            // Hiding a key also removes it from show_info, and the show branch does the reverse,
            // so the tag on the later line decides: "<hide info: ele>" followed by "<show info:
            // elements>" leaves ":ele" only in show_info.
            case "PARAMETERS": hide_info.push(":param"); show_info.delete(":param"); break;
            case "ELE":
            case "ELEMENT":
            case "ELEMENTS": hide_info.push(":ele"); show_info.delete(":ele"); break;
            case "STATE":
            case "STATES": hide_info.push(":state"); show_info.delete(":state"); break;
            case "ALL": hide_info.push(":all"); show_info.delete(":all"); break;
          }
        });
        line.regfun("<(?:SHOW_INFO|show info):[ ](.*)>", delegate(String[] f)
        {
          switch (f[1].upcase())
          {
            case "PARAM":
            case "PARAMETER":
            case "PARAMETERS": show_info.push(":param"); hide_info.delete(":param"); break;
            case "ELE":
            case "ELEMENT":
            case "ELEMENTS": show_info.push(":ele"); hide_info.delete(":ele"); break;
            case "STATE":
            case "STATES": show_info.push(":state"); hide_info.delete(":state"); break;
            case "ALL": show_info.push(":all"); hide_info.delete(":all"); break;
          }
        });
      });
    }
    public override void load_notetags_abe()
    {
      // Defaults are reset before scanning, so with no tags an enemy uses animations 36 and 0. The
      // patterns accept only unsigned digits, and int.Parse throws on a number beyond Int32 range.
      atk_animation_id1 = 36;
      atk_animation_id2 = 0;
      note.each_line(delegate(String line)
      {
        line.regfun(@"<(?:ATK_ANI_1|atk ani 1):[ ]*(\d+)>", delegate(String[] f)
        {
          atk_animation_id1 = int.Parse(f[1]);
        });
        line.regfun(@"<(?:ATK_ANI_2|atk ani 2):[ ]*(\d+)>", delegate(String[] f)
        {
          atk_animation_id2 = int.Parse(f[1]);
        });
      });
    }
    /// <summary>
    /// The gauge fields and the info lists are not part of the stream; they hold nothing until the
    /// matching load_notetags method runs.
    /// </summary>
    public bool show_gauge;
    public bool require_death_show_gauge;
    public int back_gauge_colour;
    public int hp_gauge_colour1;
    public int hp_gauge_colour2;
    public RList<String> hide_info;
    public RList<String> show_info;
    internal void load_notetags_ehpb()
    {
      // Each gauge setting starts from the battle configuration defaults and is then overridden by
      // tags.
      show_gauge = YEA.BATTLE.SHOW_ENEMY_HP_GAUGE;
      require_death_show_gauge = YEA.BATTLE.DEFEAT_ENEMIES_FIRST;
      back_gauge_colour = YEA.BATTLE.ENEMY_BACKGAUGE_COLOUR;
      hp_gauge_colour1 = YEA.BATTLE.ENEMY_HP_GAUGE_COLOUR1;
      hp_gauge_colour2 = YEA.BATTLE.ENEMY_HP_GAUGE_COLOUR2;
      GM.split(note, "[\\r\\n]+").each(delegate(String line)
      {
        line.regfun(@"<(?:HIDE_GAUGE|hide gauge)>", delegate(String[] f)
        {
          show_gauge = false;
        });
        // Show is checked after hide, so when both tags share a line the gauge is shown, and on
        // separate lines the later tag wins. Showing also clears require_death_show_gauge.
        line.regfun(@"<(?:SHOW_GAUGE|show gauge)>", delegate(String[] f)
        {
          show_gauge = true;
          require_death_show_gauge = false;
        });
        line.regfun(@"<(?:BACK_GAUGE|back gauge):[ ]*(\d+)>", delegate(String[] f)
        {
          // Colours are capped at 31, so "<back gauge: 40>" gives 31 and "<back gauge: 7>" stays
          // 7.
          back_gauge_colour = new int[] { int.Parse(f[1]), 31 }.min();
        });
        line.regfun(@"<(?:HP_GAUGE_1|hp gauge 1):[ ]*(\d+)>", delegate(String[] f)
        {
          hp_gauge_colour1 = new int[] { int.Parse(f[1]), 31 }.min();
        });
        line.regfun(@"<(?:HP_GAUGE_2|hp gauge 2):[ ]*(\d+)>", delegate(String[] f)
        {
          hp_gauge_colour2 = new int[] { int.Parse(f[1]), 31 }.min();
        });
      });
    }
    /// <summary>
    /// An action record is seven fixed fields, two of them floats, and skill() is true only when
    /// kind is 1.
    /// </summary>
    public class Action:IBinarizable
		{
			public int kind;                            // Action type
			public int basic;                           // Action detail
			public int skill_id = 1;                    // Skill ID
		  public int condition_type;                  // Activation condition: type
		  public float condition_param1;              // Activation condition: parameter 1
		  public float condition_param2;              // Activation condition: parameter 2
			public int rating = 5;
		  public Action() { }
      public Action(BinaryReader br) { binary_read(br); }
      public void binary_read(BinaryReader br) {
        kind = br.ReadInt32();
        basic = br.ReadInt32();
        skill_id = br.ReadInt32();
        condition_type = br.ReadInt32();
        condition_param1 = br.ReadSingle();
        condition_param2 = br.ReadSingle();
        rating = br.ReadInt32();
      }
      public void binary_write(BinaryWriter bw)
      {
        bw.Write(kind);
        bw.Write(basic);
        bw.Write(skill_id);
        bw.Write(condition_type);
        bw.Write(condition_param1);
        bw.Write(condition_param2);
        bw.Write(rating);
      }
      public bool skill() { return kind == 1; }
		}

    public class Drop_item : IBinarizable
		{
			public int kind;                            // Kind: 0 nothing 1:item 2:weapon 3:armour
			public int data_id = 1;                     // ID
			public int denominator = 1;                 // Drop probablity(number of 1/n)
      public Drop_item() { }
      public Drop_item(BinaryReader br) { binary_read(br); }
      public void binary_read(BinaryReader br)
      {
        kind = br.ReadInt32();
        data_id = br.ReadInt32();
        denominator = br.ReadInt32();
      }
      public void binary_write(BinaryWriter bw)
      {
        bw.Write(kind);
        bw.Write(data_id);
        bw.Write(denominator);
      }
    }
  }
}
