/*
 * Defines a class record with an experience curve, a per-level parameter table and a skill
 * learning list, serialized after the BaseItem fields, plus the Learning entries that list holds.
 * exp_for_level turns the four curve values into an experience figure for a given level.
 */
using System;
using GenericsPlus;
using System.IO;
using RGSS_XNA;

namespace RPG
{
	public class Class:BaseItem
	{
		public int[] exp_params = new int[] { 30, 20, 30, 30 };     // experience curve
		public Table @params = new Table(8, 100);              		// parameter curve
		public RList<Learning> learnings = new RList<Learning>(); // lean skill
    public Class(BinaryReader br) { binary_read(br); }
    public override void binary_read(BinaryReader br)
    {
      base.binary_read(br);
      br.Read(ref exp_params);
      br.Read(ref @params);
      br.Read(ref learnings);
    }
    public override void binary_write(BinaryWriter bw)
    {
      base.binary_write(bw);
      bw.Write(exp_params);
      bw.Write(@params);
      bw.Write(learnings);
    }
		public Class()
		{
			// Fills levels 1 to 99 of eight parameter rows with integer arithmetic, leaving level
			// 0 at 0. At level 10 this gives 900 for row 0, 180 for row 1, 27 for rows 2 to 5 (15
			// + 50/4 truncated) and 55 for rows 6 and 7.
			for (int i = 1; i < 100; i += 1)
			{
				@params[0, i] = 400 + i * 50;
				@params[1, i] = 80 + i * 10;
				for (int j = 2; j < 6; j += 1) @params[j, i] = 15 + i * 5 / 4;
				for (int k = 6; k < 8; k += 1) @params[k, i] = 30 + i * 5 / 2;
			}
      learnings.Clear();
      features.Add(new Feature(23, 0, 1.00f));
      features.Add(new Feature(23, 0, 1.00f));
      features.Add(new Feature(23, 0, 1.00f));
      features.Add(new Feature(23, 0, 1.00f));
      features.Add(new Feature(23, 0, 1.00f));
      features.Add(new Feature(23, 0, 1.00f));
      features.Add(new Feature(23, 0, 1.00f));
		}
		public int exp_for_level(int level)
		{
			int level2 = level;
			float basis = exp_params[0];
			float extra = exp_params[1];
			float acc_a = exp_params[2];
			float acc_b = exp_params[3];
			// Rounds
			// basis*(level-1)^(0.9+acc_a/250)*level*(level+1)/(6+level²/50/acc_b)+(level-1)*extra.
			// Level 1 gives 0, and level 2 with the defaults gives 180/6.0027+20, about 49.99, so
			// 50.
			return (int)Math.Round(basis * Math.Pow((double)((float)level2 - 1f), (double)(0.9f + acc_a / 250f)) * (float)level2 * ((float)level2 + 1f) / (6.0 + Math.Pow((double)((float)level2), 2.0) / 50.0 / (double)acc_b) + ((float)level2 - 1f) * extra);
		}
	}
	// Learning
	public class Learning:IBinarizable
	{
	  public int level = 1;                       // Level
	  public int skill_id = 1;                    // Skill ID
	  public String note = "";                    // Memo
    public Learning() { }
    public Learning(BinaryReader br) { binary_read(br); }
    public void binary_read(BinaryReader br){
      level = br.ReadInt32();
      skill_id = br.ReadInt32();
      note = br.ReadString();
    }
    public void binary_write(BinaryWriter bw)
    {
      bw.Write(level);
      bw.Write(skill_id);
      bw.Write(note);
    }
	}
}
