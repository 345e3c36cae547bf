/*
 * Describes how a skill or item deals or restores damage: a type code, an element, the name of a
 * formula, a variance and a critical flag, with binary load and save. The FO_ methods are the
 * formulas themselves, and each reads the user and the target from the static fields a and b. eval
 * sets those statics, finds through reflection the public method whose name equals formula, and
 * invokes it. It then clamps the result at zero, applies the sign and clears the statics again.
 * The type predicates tell callers which pool the value affects and whether it recovers or drains.
 */
using System;
using System.Linq;
using System.IO;
using RGSS_XNA;
using GenericsPlus;

namespace RPG
{
    public class Damage : IBinarizable
    {
        /// <summary>
        /// Shared by every Damage instance: a is the user and b the target, set by eval at its
        /// start and reset to null at its end.
        /// </summary>
        public static Game_Battler a, b;
        public static Game_Variables v;
        public int type;           // creator: 0=none, 1=hp damage, 2=mp damage, 3=hp recover, 4=mp recover, 5=hp drain, 6=mp drain
        public int element_id;     // element ID
        /// <summary>
        /// Must name one of the public parameterless methods below, such as FO_000; any other text
        /// finds no method and evaluates to 0.
        /// </summary>
        public string formula = "0";     // damage formula
        public int variance = 20;     // variance (%)
        public bool critical;       // critical flag

        #region formulas

        /// <summary>
        /// Formula bodies read the statics a (user) and b (target) instead of taking parameters, so
        /// they give meaningful results only while eval has set them. Example for FO_000 with atk
        /// 50 and def 30: 200 - 60 = 140.
        /// </summary>
        public float FO_000()
        {
            return (a.atk * 4) - (b.def * 2);
        }
        public float FO_001()
        {
            return 0f;
        }
        public float FO_002()
        {
            return a.atk;
        }
        public float FO_003()
        {
            return (a.atk * 3) - (b.def * 2);
        }
        public float FO_004()
        {
            return (a.atk * 2) - b.def;
        }
        public float FO_005()
        {
            return b.mhp / 4;
        }
        public float FO_006()
        {
            return 250 + a.mat;
        }
        public float FO_007()
        {
            return 1000 + a.mat * 2;
        }
        public float FO_008()
        {
            return 4000 + a.mat * 4;
        }
        public float FO_009()
        {
            return 300 + a.mat;
        }
        public float FO_010()
        {
            return b.mhp / 10;
        }
        public float FO_011()
        {
            return b.mhp / 2;
        }
        public float FO_012()
        {
            return 200 + a.mat * 4 - b.mdf * 2;
        }
        public float FO_013()
        {
            return 20 + a.mat - b.mdf * 0.5f;
        }
        public float FO_014()
        {
            return 225 + a.mat * 2 - b.mdf * 2;
        }
        public float FO_015()
        {
            return 500 + a.mat * 2 - b.mdf * 2;
        }
        public float FO_016()
        {
            return 150 + a.mat * 2 - b.mdf * 2;
        }
        public float FO_017()
        {
            return 400 + a.mat * 2 - b.mdf * 2;
        }
        public float FO_018()
        {
            return 240 + a.mat * 2 - b.mdf * 2;
        }
        public float FO_019()
        {
            return 520 + a.mat * 2 - b.mdf * 2;
        }
        public float FO_020()
        {
            return 200 + a.mat * 2 - b.mdf * 2;
        }
        public float FO_021()
        {
            return 230 + a.mat * 2 - b.mdf * 2;
        }
        public float FO_022()
        {
            return 530 + a.mat * 2 - b.mdf * 2;
        }
        public float FO_023()
        {
            return 300 + a.mat * 2 - b.mdf * 2;
        }
        public float FO_024()
        {
            return 300 + a.mat * 2;
        }
        public float FO_025()
        {
            return a.atk * 6 - b.def * 2;
        }
        public float FO_026()
        {
            return a.atk * 3 - b.def;
        }
        public float FO_027()
        {
            return a.atk * 7 - b.def * 2;
        }
        public float FO_028()
        {
            return a.atk * 12 - b.def * 6;
        }
        public float FO_029()
        {
            return a.atk * 2 + a.def*2 - b.def * 2;
        }
        public float FO_030()
        {
            return a.atk * 5;
        }
        public float FO_031()
        {
            return a.atk * 8;
        }
        public float FO_032()
        {
            return a.atk * 5 - b.def*2;
        }
        public float FO_033()
        {
            return a.atk * 4 + a.mat * 3 - b.def - b.mdf;
        }
        public float FO_034()
        {
            return a.atk * 5 + a.mat * 5 - b.def - b.mdf;
        }
        public float FO_035()
        {
            return a.atk * 4;
        }
        public float FO_036()
        {
            return a.atk * 4 + a.agi * 2 - b.def * 3;
        }
        public float FO_037()
        {
            return a.atk * 3 + a.agi * 2 - b.def * 3;
        }
        public float FO_038()
        {
            return a.atk * 3 + a.luk * 4 - b.def * 2;
        }
        public float FO_039()
        {
            return a.atk * 2 + a.luk * 4 - b.def * 2;
        }
        public float FO_040()
        {
            return a.mat * 5 - b.mdf;
        }
        public float FO_041()
        {
            return b.mmp * 0.5f;
        }
        public float FO_042()
        {
            return a.atk*3 - b.def;
        }
        public float FO_043()
        {
            return a.atk*6 - b.def*0.5f;
        }
        public float FO_044()
        {
            return a.atk * 7 - b.def * 1.5f;
        }
        public float FO_045()
        {
            return a.atk * 2 - b.def * 2;
        }
        public float FO_046()
        {
            return a.atk*2;
        }
        public float FO_047()
        {
            return a.atk * 5 - b.def;
        }
        public float FO_048()
        {
            return 350 + a.mat * 2 - b.mdf * 2;
        }
        public float FO_049()
        {
            return a.luk * 0.1f;
        }
        public float FO_050()
        {
            return a.luk * 0.5f;
        }
        public float FO_051()
        {
            return a.luk*1.5f;
        }
        public float FO_052()
        {
            return 199 + a.mat;
        }
        public float FO_053()
        {
            return a.luk * 6 - b.def * 1.5f;
        }
        public float FO_054()
        {
            return 240 + a.mat * 2;
        }
        public float FO_055()
        {
            return a.atk * 8 - b.def * 4;
        }

        #endregion formulas

        /// <summary>
        /// Same defaults as the field initialisers, with type 0 meaning no damage.
        /// </summary>
        public Damage()
        {
            type = 0;
            element_id = 0;
            formula = "0";
            variance = 20;
            critical = false;
        }
        public Damage(BinaryReader br)
        {
            binary_read(br);
        }
        /// <summary>
        /// Field order and widths must match binary_write exactly: two Int32 values, a
        /// length-prefixed string, an Int32 and a Boolean.
        /// </summary>
        public void binary_read(BinaryReader br)
        {
            type = br.ReadInt32();
            element_id = br.ReadInt32();
            formula = br.ReadString();
            variance = br.ReadInt32();
            critical = br.ReadBoolean();
        }
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(type);
            bw.Write(element_id);
            bw.Write(formula);
            bw.Write(variance);
            bw.Write(critical);
        }
        public bool none
        {
            get
            {
                return type == 0;
            }
        }
        public bool to_hp
        {
            get
            {
                // Codes outside 0 to 6 match none of the predicates, so such a type neither
                // reaches a pool nor counts as none.
                return new int[] { 1, 3, 5 }.Contains(type);
            }
        }
        public bool to_mp
        {
            get
            {
                return new int[] { 2, 4, 6 }.Contains(type);
            }
        }
        public bool recover
        {
            get
            {
                return new int[] { 3, 4 }.Contains(type);
            }
        }
        public bool drain
        {
            get
            {
                return new int[] { 5, 6 }.Contains(type);
            }
        }
        public int sign
        {
            get
            {
                // Recovery types make the result negative; every other type, including drain,
                // stays positive.
                return recover ? -1 : 1;
            }
        }
        /// <summary>
        /// Returns the raw signed amount only; variance and the critical flag are not applied in
        /// this method.
        /// </summary>
        public float eval(Game_Battler a1, Game_Battler b1, Game_Variables v1, Type globaltype)
        {
            a = a1;
            b = b1;
            v = v1;
            float ret = 0f;
            // GetMethod matches the public method whose name equals formula exactly; the default
            // "0" matches none, so ret stays 0.
            var mi = this.GetType().GetMethod(formula);
            if (mi != null)
            {
                // The unboxing cast needs the invoked method to return float exactly, which every
                // FO_ method does.
                ret = ((float)mi.Invoke(this, null));
            }
            // Negative formula results are clamped to zero before the sign is applied: FO_000
            // giving 140 with type 3 (HP recover) yields -140, while a formula result of -20
            // yields 0 for either sign.
            ret = sign * Math.Max(ret, 0f);
            // Clearing the statics stops references to the battlers from lasting beyond this call.
            a = null; b = null; v = null;
            return ret;
        }
    }
}
