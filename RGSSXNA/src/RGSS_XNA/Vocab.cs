/*
 * Supplies the text the game shows. It keeps mutable static message templates with Japanese
 * defaults, which setLanguage overwrites with English for Language.International or resets to the
 * Japanese set otherwise. Read-only lookups pull basic terms, parameter, element and command
 * names, and the currency unit from Globals.data_system by fixed index. Templates use numbered
 * placeholders such as {0}, so any replacement text must keep the same placeholder numbers. The
 * fields start out holding the Japanese initializers shown here.
 */
using RGSS_XNA;
using GenericsPlus;

namespace RGSS_XNA
{
    /// <summary>
    /// 用語クラス。定型メッセージや用語などの処理を行います。
    /// ほとんどのクラスから参照される、いわば辞書のようなクラスです。
    /// </summary>
    public static class Vocab
    {
        //-----------------------------------------------------------------------------
        // ローカル定数
        //-----------------------------------------------------------------------------
        internal static string ShopBuy = "購入する";
        /// <summary>
        /// Like ShopBuy above, this is a fixed label with no placeholders, as are ShopCancel and
        /// the possession and experience labels.
        /// </summary>
        internal static string ShopSell = "売却する";
        internal static string ShopCancel = "やめる";
        internal static string Possession = "持っている数";
        internal static string ExpTotal = "現在の経験値";
        /// <summary>
        /// One placeholder. The English form puts it at the end of the phrase, while the Japanese
        /// form has it near the start.
        /// </summary>
        internal static string ExpNext = "次の{0}まで";
        internal static string SaveMessage = "どのファイルにセーブしますか？";
        internal static string LoadMessage = "どのファイルをロードしますか？";
        internal static string File = "ファイル";
        /// <summary>
        /// Takes one name in {0}. The Japanese form appends a plural suffix, and the English form
        /// wraps it as a possessive party name.
        /// </summary>
        internal static string PartyName = "{0}たち";
        internal static string Emerge = "{0}が出現！";
        internal static string Preemptive = "{0}は先手を取った！";
        internal static string Surprise = "{0}は不意をつかれた！";
        internal static string EscapeStart = "{0}は逃げ出した！";
        internal static string EscapeFailure = "しかし逃げることはできなかった！";
        internal static string Victory = "{0}の勝利！";
        internal static string Defeat = "{0}は戦いに敗れた。";
        internal static string ObtainExp = "{0} の経験値を獲得！";
        /// <summary>
        /// The C# escape \\G puts a literal backslash followed by G into the string, right after
        /// the amount in {0}.
        /// </summary>
        internal static string ObtainGold = "お金を {0}\\G 手に入れた！";
        internal static string ObtainItem = "{0}を手に入れた！";
        /// <summary>
        /// Three placeholders, {0} to {2}. The English form keeps all three in the same order, so
        /// one argument list serves both languages.
        /// </summary>
        internal static string LevelUp = "{0}は{1} {2} に上がった！";
        internal static string ObtainSkill = "{0}を覚えた！";
        internal static string UseItem = "{0}は{1}を使った！";
        internal static string CriticalToEnemy = "会心の一撃！！";
        internal static string CriticalToActor = "痛恨の一撃！！";
        /// <summary>
        /// The target goes in {0} here and in the recovery, gain, loss and drain templates that
        /// follow; those later templates add two more slots.
        /// </summary>
        internal static string ActorDamage = "{0}は {1} のダメージを受けた！";
        internal static string ActorRecovery = "{0}の{1}が {2} 回復した！";
        internal static string ActorGain = "{0}の{1}が {2} 増えた！";
        internal static string ActorLoss = "{0}の{1}が {2} 減った！";
        internal static string ActorDrain = "{0}は{1}を {2} 奪われた！";
        internal static string ActorNoDamage = "{0}はダメージを受けていない！";
        internal static string ActorNoHit = "ミス！\u3000{0}はダメージを受けていない！";
        internal static string EnemyDamage = "{0}に {1} のダメージを与えた！";
        internal static string EnemyRecovery = "{0}の{1}が {2} 回復した！";
        internal static string EnemyGain = "{0}の{1}が {2} 増えた！";
        internal static string EnemyLoss = "{0}の{1}が {2} 減った！";
        internal static string EnemyDrain = "{0}の{1}を {2} 奪った！";
        internal static string EnemyNoDamage = "{0}にダメージを与えられない！";
        internal static string EnemyNoHit = "ミス！\u3000{0}にダメージを与えられない！";
        internal static string Evasion = "{0}は攻撃をかわした！";
        internal static string MagicEvasion = "{0}は魔法を打ち消した！";
        internal static string MagicReflection = "{0}は魔法を跳ね返した！";
        internal static string CounterAttack = "{0}の反撃！";
        /// <summary>
        /// Two names, {0} then {1}, kept in the same order in both languages.
        /// </summary>
        internal static string Substitute = "{0}が{1}をかばった！";
        internal static string BuffAdd = "{0}の{1}が上がった！";
        internal static string DebuffAdd = "{0}の{1}が下がった！";
        internal static string BuffRemove = "{0}の{1}が元に戻った！";
        internal static string ActionFailure = "{0}には効かなかった！";
        /// <summary>
        /// PlayerPosError and EventOverflow are complete sentences with no placeholders.
        /// </summary>
        internal static string PlayerPosError = "プレイヤーの初期位置が設定されていません。";
        internal static string EventOverflow = "コモンイベントの呼び出しが上限を超えました。";

        /// <summary>
        /// Sets the language of the message window
        /// </summary>
        /// <param name="language">The language to use (International is English)</param>
        public static void setLanguage(Language language)
        {
            // Any language other than International falls through to the Japanese branch.
            if (language == Language.International)
            {
                // Assigns the same set of fields as the else branch, so switching languages never
                // leaves a field from the previous language behind.
                ShopBuy = "Buy";
                ShopSell = "Sell";
                ShopCancel = "Cancel";
                Possession = "Possession";
                ExpTotal = "Current Exp";
                ExpNext = "To Next {0}";
                SaveMessage = "Save to which file?";
                LoadMessage = "Load which file?";
                File = "File";
                PartyName = "{0}'s Party";
                Emerge = "{0} emerged!";
                Preemptive = "{0} got the upper hand!";
                Surprise = "{0} was surprised!";
                EscapeStart = "{0} has started to escape!";
                EscapeFailure = "However, it was unable to escape!";
                Victory = "{0} was victorious!";
                Defeat = "{0} was defeated.";
                ObtainExp = "{0} EXP received!";
                // The English gold message drops the surrounding Japanese wording but keeps {0}
                // followed by the backslash-G pair.
                ObtainGold = "{0} \\G found!";
                ObtainItem = "{0} found!";
                LevelUp = "{0} is now {1} {2}!";
                ObtainSkill = "{0} learned!";
                UseItem = "{0} uses {1}!";
                CriticalToEnemy = "An excellent hit!!";
                CriticalToActor = "A painful blow!!";
                ActorDamage = "{0} took {1} damage!";
                ActorRecovery = "{0} recovered {1} {2}!";
                ActorGain = "{0} gained {1} {2}!";
                ActorLoss = "{0} lost {1} {2}!";
                ActorDrain = "{0} was drained of {1} {2}!";
                ActorNoDamage = "{0} took no damage!";
                ActorNoHit = "Miss! {0} took no damage!";
                EnemyDamage = "{0} took {1} damage!";
                EnemyRecovery = "{0} recovered {1} {2}!";
                EnemyGain = "{0} gained {1} {2}!";
                EnemyLoss = "{0} lost {1} {2}!";
                EnemyDrain = "Drained {0} {1} from {2}!";
                EnemyNoDamage = "{0} took no damage!";
                EnemyNoHit = "Missed! {0} took no damage!";
                Evasion = "{0} evaded the attack!";
                MagicEvasion = "{0} nullified the magic!";
                MagicReflection = "{0} reflected the magic!";
                CounterAttack = "{0} counterattacked!";
                Substitute = "{0} protected {1}!";
                BuffAdd = "{0}'s {1} went up!";
                DebuffAdd = "{0}'s {1} went down!";
                BuffRemove = "{0}'s {1} returned to normal.";
                ActionFailure = "There was no effect on {0}!";
                PlayerPosError = "Player's starting position is not set.";
                EventOverflow = "Common event calls exceeded the limit.";
            }
            else
            {
                // These values repeat the field initializers above, so a non-International call
                // restores the start-up texts after an English switch.
                ShopBuy = "購入する";
                ShopSell = "売却する";
                ShopCancel = "やめる";
                Possession = "持っている数";
                ExpTotal = "現在の経験値";
                ExpNext = "次の{0}まで";
                SaveMessage = "どのファイルにセーブしますか？";
                LoadMessage = "どのファイルをロードしますか？";
                File = "ファイル";
                PartyName = "{0}たち";
                Emerge = "{0}が出現！";
                Preemptive = "{0}は先手を取った！";
                Surprise = "{0}は不意をつかれた！";
                EscapeStart = "{0}は逃げ出した！";
                EscapeFailure = "しかし逃げることはできなかった！";
                Victory = "{0}の勝利！";
                Defeat = "{0}は戦いに敗れた。";
                ObtainExp = "{0} の経験値を獲得！";
                ObtainGold = "お金を {0}\\G 手に入れた！";
                ObtainItem = "{0}を手に入れた！";
                LevelUp = "{0}は{1} {2} に上がった！";
                ObtainSkill = "{0}を覚えた！";
                UseItem = "{0}は{1}を使った！";
                CriticalToEnemy = "会心の一撃！！";
                CriticalToActor = "痛恨の一撃！！";
                ActorDamage = "{0}は {1} のダメージを受けた！";
                ActorRecovery = "{0}の{1}が {2} 回復した！";
                ActorGain = "{0}の{1}が {2} 増えた！";
                ActorLoss = "{0}の{1}が {2} 減った！";
                ActorDrain = "{0}は{1}を {2} 奪われた！";
                ActorNoDamage = "{0}はダメージを受けていない！";
                ActorNoHit = "ミス！\u3000{0}はダメージを受けていない！";
                EnemyDamage = "{0}に {1} のダメージを与えた！";
                EnemyRecovery = "{0}の{1}が {2} 回復した！";
                EnemyGain = "{0}の{1}が {2} 増えた！";
                EnemyLoss = "{0}の{1}が {2} 減った！";
                EnemyDrain = "{0}の{1}を {2} 奪った！";
                EnemyNoDamage = "{0}にダメージを与えられない！";
                EnemyNoHit = "ミス！\u3000{0}にダメージを与えられない！";
                Evasion = "{0}は攻撃をかわした！";
                MagicEvasion = "{0}は魔法を打ち消した！";
                MagicReflection = "{0}は魔法を跳ね返した！";
                CounterAttack = "{0}の反撃！";
                Substitute = "{0}が{1}をかばった！";
                BuffAdd = "{0}の{1}が上がった！";
                DebuffAdd = "{0}の{1}が下がった！";
                BuffRemove = "{0}の{1}が元に戻った！";
                ActionFailure = "{0}には効かなかった！";
                PlayerPosError = "プレイヤーの初期位置が設定されていません。";
                EventOverflow = "コモンイベントの呼び出しが上限を超えました。";
            }
        }

        //-----------------------------------------------------------------------------
        // 基本用語の取得
        //-----------------------------------------------------------------------------
        internal static string basic(int basic_id)
        {
            // Reads the basic term at basic_id from Globals.data_system.terms; the short getters
            // below use fixed indices 0 to 7.
            return Globals.data_system.terms.basic[basic_id];
        }
        //-----------------------------------------------------------------------------
        // パラメータ名の取得
        //-----------------------------------------------------------------------------
        internal static string param(int param_id)
        {
            // Same lookup for parameter names. The array is written @params because params is a C#
            // keyword.
            return Globals.data_system.terms.@params[param_id];
        }
        //-----------------------------------------------------------------------------
        // 属性名の取得
        //-----------------------------------------------------------------------------
        internal static string etype(int etype_id)
        {
            // Element type names by id, read from the etypes array.
            return Globals.data_system.terms.etypes[etype_id];
        }
        //-----------------------------------------------------------------------------
        // コマンド名の取得
        //-----------------------------------------------------------------------------
        internal static string command(int command_id)
        {
            // Command names by id. The getters below hard-code their positions, from 0 for fight
            // to 22 for cancel.
            return Globals.data_system.terms.commands[command_id];
        }
        //-----------------------------------------------------------------------------
        // 通貨単位の取得
        //-----------------------------------------------------------------------------
        internal static string currency_unit { get { return Globals.data_system.currency_unit; } }

        //-----------------------------------------------------------------------------
        // 基本用語の取得 (短い用語)
        //-----------------------------------------------------------------------------
        internal static string level { get { return basic(0); } }
        /// <summary>
        /// Terms come in pairs: the even index holds the full term and the next odd index its _a
        /// variant, e.g. hp reads 2 and hp_a reads 3.
        /// </summary>
        internal static string level_a { get { return basic(1); } }
        internal static string hp { get { return basic(2); } }
        internal static string hp_a { get { return basic(3); } }
        internal static string mp { get { return basic(4); } }
        internal static string mp_a { get { return basic(5); } }
        internal static string tp { get { return basic(6); } }
        internal static string tp_a { get { return basic(7); } }
        //-----------------------------------------------------------------------------
        // コマンド名の取得 (短い名称)
        //-----------------------------------------------------------------------------
        internal static string fight { get { return command(0); } }
        /// <summary>
        /// Command positions run consecutively from 0 for fight to 9 for save.
        /// </summary>
        internal static string escape { get { return command(1); } }
        internal static string attack { get { return command(2); } }
        internal static string guard { get { return command(3); } }
        internal static string item { get { return command(4); } }
        internal static string skill { get { return command(5); } }
        internal static string equip { get { return command(6); } }
        internal static string status { get { return command(7); } }
        internal static string formation { get { return command(8); } }
        internal static string save { get { return command(9); } }
        /// <summary>
        /// This version of game_end returns YEA.SYSTEM.COMMAND_NAME. The database command at index
        /// 10 stays reachable through the property after it.
        /// </summary>
        [Overwrite]
        internal static string game_end { get
        {
            return YEA.SYSTEM.COMMAND_NAME;
        } }
        internal static string game_end_overwritten_from_file_Yanfly_System_Options { get
        {
            return command(10);
        } }
        /// <summary>
        /// No getter in this class reads index 11. weapon starts the run at 12, which continues up
        /// to cancel at 22.
        /// </summary>
        internal static string weapon { get { return command(12); } }
        internal static string armor { get { return command(13); } }
        internal static string key_item { get { return command(14); } }
        internal static string equip2 { get { return command(15); } }
        internal static string optimize { get { return command(16); } }
        internal static string clear { get { return command(17); } }
        internal static string new_game { get { return command(18); } }
        internal static string @continue { get { return command(19); } }
        internal static string shutdown { get { return command(20); } }
        internal static string to_title { get { return command(21); } }
        internal static string cancel { get { return command(22); } }

        //-----------------------------------------------------------------------------
        // アイテム画面表記用のシステム用語群の定義
        //-----------------------------------------------------------------------------
        internal static string item_status(string type)
        {
            // Looks up item-screen status text by key in YEA.ITEM.VOCAB_STATUS, not in the system
            // terms.
            return YEA.ITEM.VOCAB_STATUS[type];
        }
    }
}
