/*
 * Base for a group of battlers. Subclasses supply members, and every other query derives from that
 * list. The list is filtered into alive, dead and movable members, and battle start, battle end,
 * action clearing and result clearing are forwarded to each member. Target selection picks living
 * members weighted by tgr or dead members uniformly, and the index-based lookups fall back to the
 * first living or dead member. Making actions has each member build its actions, then refreshes
 * the battle scene's auto-battle status window when the unit is a party in the battle scene.
 */
using System;
using RPG;
using System.Linq;
using GenericsPlus;

namespace RGSS_XNA
{
	/// <summary>
	/// unit of battlers
	/// </summary>
	public abstract class Game_Unit
	{
		internal bool in_battle; 
		internal virtual void initialize()
		{
			in_battle = false;
		}
		/// <summary>
		/// Returns a new empty list, so a unit that does not override it has no members and its agi
		/// is 1.
		/// </summary>
		internal virtual RList<Game_Battler> members
		{
			get
			{
				return (new RList<Game_Battler>());
			}
		}
		/// <summary>
		/// Rebuilt from members on every access, keeping those whose alive flag is set.
		/// </summary>
		internal RList<Game_Battler> alive_members
		{
			get
			{
				return (this.members.Select(delegate(Game_Battler member)
				{
					return member.alive;
				}));
			}
		}
		internal RList<Game_Battler> dead_members
		{
			get
			{
				return (members.Select(delegate(Game_Battler member)
				{
					return (member.dead);
				}));
			}
		}
		internal RList<Game_Battler> movable_members
		{
			get
			{
				return (members.Select(delegate(Game_Battler member)
				{
					return (member.movable);
				}));
			}
		}
		public void clear_actions()
		{
			members.each(delegate(Game_Battler member)
			{
				member.clear_actions();
			});
		}
		/// <summary>
		///倒れているメンバーを含む全メンバーのAGIを平均した数値
		/// </summary>
		internal int agi
		{
			get
			{
				// An empty unit gives 1 instead of dividing by zero. Otherwise the summed AGI is
				// divided by the count with integer division, so 10 and 15 give 12.
				if (members.Count == 0) return 1;
				return (((members.Inject<Game_Battler, int>(0, delegate(int r, Game_Battler member)
				{
					return (r + member.agi);
				}))) / members.Count);
			}
		}
		/// <summary>
		/// Total target rate of the living members, used as the weight pool for random_target.
		/// </summary>
		internal float tgr_sum
		{
			get
			{
				return (alive_members.Inject<Game_Battler, float>(0.0f, (delegate(float r, Game_Battler member)
				{
					return r + member.tgr;
				})));
			}
		}
		/// <summary>
		/// ランダムで、死んでいないメンバーをピックアップ
		/// </summary>
		internal Game_Battler random_target
		{
			get
			{
				// Scales a random draw by the total tgr, then subtracts each member's tgr until
				// the value goes negative. With tgr 1 and 3 and a scaled draw of 2, the first
				// member leaves 1 and the second leaves -2, so the second member is chosen.
				float tgr_rand = GM.rand() * tgr_sum;
				foreach (Game_Battler member in alive_members)
				{
					tgr_rand -= member.tgr;
					if (tgr_rand < 0.0f)
					{
						return (member);
					}
				}
				// Reached only if the subtractions never drop below zero; the first living member
				// is returned instead.
				return (alive_members[0]);
			}
		}
		/// <summary>
		/// ランダムで、死んでいるメンバーをピックアップ
		/// </summary>
		internal virtual Game_Battler random_dead_target
		{
			get
			{
				RList<Game_Battler> dead = dead_members;
				if (dead != null && dead.Count > 0)
				{
					return (dead[GM.rand(dead.Count)]);
				}
				// Returns null when no member is dead.
				return (null);
			}
		}
		/// <summary>
		/// メンバーを死んでいなければ返す
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		internal virtual Game_Battler smooth_target(int index)
		{
			Game_Battler member = members[index];
			// A null or dead member at index is replaced by the first living member.
			if (member == null || member.alive == false)
			{
				return(alive_members[0]);
			}
			return(member);
		}
		/// <summary>
		/// メンバーが死んでいたらそのメンバーを返す
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		internal virtual Game_Battler smooth_dead_target(int index)
		{
			Game_Battler member = members[index];
			// A null or living member at index is replaced by the first dead member.
			if (member == null || member.dead == false)
			{
				return(dead_members[0]);
			}
			return(member);
		}
		/// <summary>
		/// メンバーの結果をクリア
		/// </summary>
		internal virtual void clear_results()
		{
			members.each(delegate(Game_Battler member)
			{
				member.result.clear();
			});
		}
		/// <summary>
		/// バトルスタート時共通
		/// </summary>
		internal virtual void on_battle_start()
		{
			members.each(delegate(Game_Battler member)
			{
				member.on_battle_start();
			});
			// in_battle is set after the members handle battle start, and it is cleared before
			// they handle battle end.
			this.in_battle = true;
		}
		/// <summary>
		/// バトル終了時共通
		/// </summary>
		internal virtual void on_battle_end()
		{
			in_battle = false;
			members.each(delegate(Game_Battler member)
			{
				member.on_battle_end();
			});
		}
		internal virtual void game_unit_make_actions_abe()
		{
			members.each(delegate(Game_Battler member)
			{
				member.make_actions();
			});
		}
		internal virtual bool all_dead
		{
			get { return alive_members.Count == 0; }
		}
		internal Game_Battler substitute_battler
		{
			get 
			{
				return (this.members.Find(delegate(Game_Battler member)
				{
					return (member.substitute);
				}));
			}
		}
		internal virtual bool item_can_use(Item item)
		{
			return false;
		}
		/// <summary>
		/// バトラーの行動を作成する
		/// </summary>
		[Alias("game_unit_make_actions_abe", "make_actions")]
		internal void game_unit_make_actions_cab()
		{
			game_unit_make_actions_abe();
			refresh_autobattler_status_window();
		}
		/// <summary>
		/// Bシーンならパーティのオートバトル用ステータスウィンドウをリフレッシュする
		/// </summary>
		internal void refresh_autobattler_status_window_overwritten()
		{
			if (!SceneManager.scene_is(typeof(Scene_Battle))) return;
			if (!(this is Game_Party)) return;
			SceneManager.battle_scene.refresh_autobattler_status_window();
		}
		[Alias("game_unit_make_actions_cab", "make_actions")]
		internal void make_actions()
		{
			game_unit_make_actions_cab();
			refresh_autobattler_status_window();
		}
		internal void refresh_autobattler_status_window()
		{
			// Does nothing outside Scene_Battle or for units that are not a Game_Party.
			if (!SceneManager.scene_is(typeof(Scene_Battle))) return;
			if (!(this is Game_Party)) return;
			SceneManager.battle_scene.refresh_autobattler_status_window();
		}
	}
}
