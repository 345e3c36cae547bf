/*
 * Keeps a list of battle message lines and redraws all of them on every change, over a translucent
 * black band drawn on a sprite one layer below the window. Callers push, replace and roll back
 * lines through the line methods. The display methods build messages from a battler's action
 * result and call wait after each one, so the scene's wait delegates can pace the text. num_wait
 * counts waits since the last clear, and wait_and_clear uses it to keep short groups on screen.
 * While the delegates are null, waiting only counts.
 */
using System;
using GenericsPlus;
using RPG;

namespace RGSS_XNA
{
	/// <summary>
	/// Battle's running text at the top of the screen: lines are kept and redrawn on a dark band, and
	/// the scene's wait methods pace them.
	/// </summary>
	class Window_BattleLog : Window_Selectable
	{
		/// <summary>
		/// Called by wait with message_speed (20) as its argument; if left null, wait only counts.
		/// </summary>
		internal Action<int> method_wait;
		/// <summary>
		/// Invoked by wait_for_effect after each added-state message; if null, that call does
		/// nothing.
		/// </summary>
		internal Action method_wait_for_effect;
		RList<string> lines;
		/// <summary>
		/// Number of waits since the last clear; only clear resets it.
		/// </summary>
		int num_wait;
		/// <summary>
		/// Holds the dark band, sharing the window's y one z below it, so dispose releases it
		/// together with the window.
		/// </summary>
		Sprite back_sprite;

		internal Window_BattleLog() {
			initialize(0, 0, window_width, window_height);
			z = 200;
			// The window's own background is made invisible; the darkening comes only from the
			// band on back_sprite.
			opacity = 0;
			lines = new RList<string>();
			num_wait = 0;
			back_sprite = new Sprite();
			// Sized to the whole window, so the band always spans its full width.
			back_sprite.bitmap = new Bitmap(width, height);
			back_sprite.y = y;
			back_sprite.z = z - 1;
			refresh();
		}
		public override void dispose() {
			base.dispose();
			back_sprite.dispose();
		}
		internal int window_width { get { return Graphics.width; } }
		/// <summary>
		/// Six lines tall. add_text itself does not cap the list; only display_affected_status
		/// checks max_line_number.
		/// </summary>
		internal int window_height { get { return fitting_height(max_line_number); } }
		internal int max_line_number { get { return 6; } }
		internal int line_number { get { return lines.Count; } }
		internal int message_speed { get { return 20; } }
		/// <summary>
		/// An empty string when there are no lines, so callers can test Length without a null
		/// check.
		/// </summary>
		internal string last_text { get { return lines.empty ? "" : lines[lines.Count - 1]; } }

		//--------------------------------------------------------------------------
		// * Lines
		//--------------------------------------------------------------------------
		internal void clear() {
			num_wait = 0;
			lines.Clear();
			refresh();
		}
		internal void back_one() {
			// On an empty list nothing is removed, but the window is still redrawn.
			if (!lines.empty) lines.RemoveAt(lines.Count - 1);
			refresh();
		}
		internal void back_to(int line_number) {
			if (lines.Count > line_number) lines.Count = line_number;
			refresh();
		}
		internal void add_text(string text) {
			lines.Add(text);
			refresh();
		}
		internal void replace_text(string text) {
			// With no lines this behaves like add_text.
			if (!lines.empty) lines.RemoveAt(lines.Count - 1);
			lines.Add(text);
			refresh();
		}
		public override void refresh() {
			// The band behind the text covers exactly the lines in use.
			back_sprite.bitmap.clear();
			// The band starts at padding, where the contents begin, so with 3 lines it covers 3 *
			// line_height pixels; alpha 64 keeps it faint.
			if (line_number > 0) back_sprite.bitmap.fill_rect(0, padding, width, line_number * line_height, new Color(0, 0, 0, 64));
			contents.clear();
			for (int i = 0; i < line_number; i++) draw_line(i);
		}
		internal void draw_line(int line_number) {
			var rect = item_rect_for_text(line_number);
			// Clearing the row first lets one line be redrawn without touching the others.
			contents.clear_rect(rect);
			draw_text_ex(rect.x, rect.y, lines[line_number]);
		}

		//--------------------------------------------------------------------------
		// * Waits
		//--------------------------------------------------------------------------
		internal void wait() {
			// Counted even with no delegate, so the loop in wait_and_clear still ends.
			num_wait++;
			if (method_wait != null) method_wait(message_speed);
		}
		internal void wait_for_effect() {
			if (method_wait_for_effect != null) method_wait_for_effect();
		}
		internal void wait_and_clear() {
			// Every shown group stays up for at least two waits before it is cleared.
			while (num_wait < 2 && line_number > 0) wait();
			clear();
		}

		//--------------------------------------------------------------------------
		// * Displays
		//--------------------------------------------------------------------------
		internal void display_current_state(Game_Battler subject) {
			// Nothing is shown when the state has no text; otherwise the text is joined straight
			// onto the name with no separator.
			var text = subject.most_important_state_text;
			if (string.IsNullOrEmpty(text)) return;
			add_text(subject.name + text);
			wait();
		}
		/// <summary>
		/// Skills print name plus message1, then message2 after a wait. Other items use the UseItem
		/// format with the user's and item's names. No wait follows the last line.
		/// </summary>
		internal void display_use_item(Game_Battler subject, UsableItem item) {
			var skill = item as Skill;
			if (skill != null) {
				add_text(subject.name + skill.message1);
				if (!string.IsNullOrEmpty(skill.message2)) {
					wait();
					add_text(skill.message2);
				}
			} else {
				add_text(string.Format(Vocab.UseItem, subject.name, item.name));
			}
		}
		internal void display_counter(Game_Battler target, UsableItem item) {
			Sound.play_evasion();
			add_text(string.Format(Vocab.CounterAttack, target.name));
			wait();
		}
		internal void display_reflection(Game_Battler target, UsableItem item) {
			Sound.play_reflection();
			add_text(string.Format(Vocab.MagicReflection, target.name));
			wait();
		}
		internal void display_substitute(Game_Battler substitute, Game_Battler target) {
			add_text(string.Format(Vocab.Substitute, substitute.name, target.name));
			wait();
		}
		internal void display_action_results(Game_Battler target, UsableItem item) {
			if (!target.result.used) return;
			// The lines of one target's result are shown together and then taken back.
			int last_line_number = line_number;
			display_critical(target, item);
			display_damage(target, item);
			display_affected_status(target, item);
			display_failure(target, item);
			// Adds a wait only if something was printed. E.g. starting at 2 lines with one damage
			// line added, it waits once more, then trims back to 2.
			if (line_number > last_line_number) wait();
			back_to(last_line_number);
		}
		internal void display_failure(Game_Battler target, UsableItem item) {
			// Only results that hit but did not succeed print here; misses and evasions are
			// handled by display_damage.
			if (!target.result.hit || target.result.success) return;
			add_text(string.Format(Vocab.ActionFailure, target.name));
			wait();
		}
		internal void display_critical(Game_Battler target, UsableItem item) {
			if (!target.result.critical) return;
			// Whether the target is an actor picks which critical message is shown.
			add_text(target.actor != null ? Vocab.CriticalToActor : Vocab.CriticalToEnemy);
			wait();
		}
		internal void display_damage(Game_Battler target, UsableItem item) {
			// A miss is checked before an evasion, and either one skips all the damage lines.
			if (target.result.missed) {
				display_miss(target, item);
			} else if (target.result.evaded) {
				display_evasion(target, item);
			} else {
				display_hp_damage(target, item);
				display_mp_damage(target, item);
				display_tp_damage(target, item);
			}
		}
		internal void display_miss(Game_Battler target, UsableItem item) {
			string fmt;
			// A null item counts as physical, so it plays the miss sound. A non-physical miss
			// reads as a failure with no sound.
			if (item == null || item.physical) {
				fmt = target.actor != null ? Vocab.ActorNoHit : Vocab.EnemyNoHit;
				Sound.play_miss();
			} else {
				fmt = Vocab.ActionFailure;
			}
			add_text(string.Format(fmt, target.name));
			wait();
		}
		internal void display_evasion(Game_Battler target, UsableItem item) {
			string fmt;
			if (item == null || item.physical) {
				fmt = Vocab.Evasion;
				Sound.play_evasion();
			} else {
				fmt = Vocab.MagicEvasion;
				Sound.play_magic_evasion();
			}
			add_text(string.Format(fmt, target.name));
			wait();
		}
		internal void display_hp_damage(Game_Battler target, UsableItem item) {
			var result = target.result;
			// Skipped only for zero HP damage from an item that does not target HP; with no item,
			// a zero line is still shown.
			if (result.hp_damage == 0 && item != null && !item.damage.to_hp) return;
			// The damage effect is not played for drains.
			if (result.hp_damage > 0 && result.hp_drain == 0) target.perform_damage_effect();
			// Negative damage is recovery.
			if (result.hp_damage < 0) Sound.play_recovery();
			add_text(result.hp_damage_text);
			wait();
		}
		internal void display_mp_damage(Game_Battler target, UsableItem item) {
			// Dead targets show no MP change.
			if (target.dead || target.result.mp_damage == 0) return;
			if (target.result.mp_damage < 0) Sound.play_recovery();
			add_text(target.result.mp_damage_text);
			wait();
		}
		internal void display_tp_damage(Game_Battler target, UsableItem item) {
			// As with MP, dead targets show no TP change.
			if (target.dead || target.result.tp_damage == 0) return;
			if (target.result.tp_damage < 0) Sound.play_recovery();
			add_text(target.result.tp_damage_text);
			wait();
		}
		internal void display_affected_status(Game_Battler target, UsableItem item) {
			if (!target.result.status_affected) return;
			// A blank line is held for the state texts, which replace the last line in turn.
			if (line_number < max_line_number) add_text("");
			display_changed_states(target);
			display_changed_buffs(target);
			// If no state or buff text replaced the reserved blank line, that line is removed.
			if (last_text.Length == 0) back_one();
		}
		internal void display_auto_affected_status(Game_Battler target) {
			if (!target.result.status_affected) return;
			display_affected_status(target, null);
			// Auto effects add their own wait, since no display_action_results call wraps them.
			if (line_number > 0) wait();
		}
		internal void display_changed_states(Game_Battler target) {
			display_added_states(target);
			display_removed_states(target);
		}
		internal void display_added_states(Game_Battler target) {
			foreach (var state in target.result.added_state_objects) {
				// message1 is used for actors, message2 for enemies.
				var state_msg = target.actor != null ? state.message1 : state.message2;
				// A death state starts the collapse unless the sprite already runs one.
				if (state.id == target.death_state_id && target.can_collapse_qm()) target.perform_collapse_effect();
				if (string.IsNullOrEmpty(state_msg)) continue;
				// Each message overwrites the previous one on the reserved line, so only the
				// latest one stays.
				replace_text(target.name + state_msg);
				wait();
				// Lets the collapse or other effect finish before the next state is shown.
				wait_for_effect();
			}
		}
		internal void display_removed_states(Game_Battler target) {
			foreach (var state in target.result.removed_state_objects) {
				// States with no removal message are skipped silently.
				if (string.IsNullOrEmpty(state.message4)) continue;
				replace_text(target.name + state.message4);
				wait();
			}
		}
		internal void display_changed_buffs(Game_Battler target) {
			display_buffs(target, target.result.added_buffs, Vocab.BuffAdd);
			display_buffs(target, target.result.added_debuffs, Vocab.DebuffAdd);
			display_buffs(target, target.result.removed_buffs, Vocab.BuffRemove);
		}
		internal void display_buffs(Game_Battler target, RList<int> buffs, string fmt) {
			foreach (int param_id in buffs) {
				// Vocab.param turns the parameter id into the name that fills the format's second
				// slot.
				replace_text(string.Format(fmt, target.name, Vocab.param(param_id)));
				wait();
			}
		}
	}
}
