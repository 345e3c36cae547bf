/*
 * Moves one party follower behind the player. Its actor is the battle member at member_index, and
 * each update copies the player's speed, transparency, animation flags, opacity and blend before
 * the base update runs. chase_preceding_character steps it one tile toward the character it
 * follows.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Object = System.Object;
using IO = System.IO;
using GenericsPlus;

namespace RGSS_XNA
{
	public class Game_Follower : Game_Character, IBinarizable
	{
		#region Members
		public int member_index;
		/// <summary>
		/// Not serialized; when it is null, chase_preceding_character sets it to the player for
		/// index 1, or otherwise to the follower stored at data[member_index - 2].
		/// </summary>
		internal Game_Character preceding_character;
		#endregion
		#region Initialize
		public Game_Follower() { }

		internal Game_Follower(int member_index, Game_Character preceding_character)
		{
			this.member_index = member_index;
			this.preceding_character = preceding_character;
			// through = true lets followers pass over other characters and tiles while they trail
			// the player.
			this.transparent = Globals.data_system.opt_transparent;
			this.through = true;
		}
		#endregion

		public void refresh()
		{
			this.character_name  = this.visible ? this.actor.character_name : "";
			this.character_index = this.visible ? this.actor.character_index : 0;
		}

		/// <summary>
		/// Null when the party has no battle member at this index. For example, three members give
		/// follower index 3 no actor.
		/// </summary>
		internal Game_Actor actor
		{
			get {
				if (Globals.game_party.battle_members.Count <= this.member_index)
					return null;
				return Globals.game_party.battle_members[this.member_index] as Game_Actor;
			}
		}

		internal bool visible
		{
			get { return (this.actor != null && Globals.game_player.followers.visible); }
		}

		internal override void update()
		{
			this.move_speed     = Globals.game_player.real_move_speed;
			this.transparent    = Globals.game_player.transparent;
			this.walk_anime     = Globals.game_player.walk_anime;
			this.step_anime     = Globals.game_player.step_anime;
			this.direction_fix  = Globals.game_player.direction_fix;
			this.opacity        = Globals.game_player.opacity;
			this.blend_type     = Globals.game_player.blend_type;
			base.update();
		}

		public void chase_preceding_character()
		{
			if (!this.moving)
			{
				if (this.preceding_character == null)
				{
					if (this.member_index == 1)
						this.preceding_character = Globals.game_player;
					else
						this.preceding_character =
							Globals.game_player.followers.data[this.member_index - 2];
				}
				int sx = this.distance_x_from(this.preceding_character.x);
				int sy = this.distance_y_from(this.preceding_character.y);
				// Steps diagonally when the follower differs on both axes, otherwise straight
				// along the axis that differs; the sign of each distance picks the direction.
				if (sx != 0 && sy != 0)
				{
					this.move_diagonal(sx > 0 ? 4 : 6, sy > 0 ? 8 : 2);
				}
				else if (sx != 0)
				{
					this.move_straight(sx > 0 ? 4 : 6, true);
				}
				else if (sy != 0)
				{
					this.move_straight(sy > 0 ? 8 : 2, true);
				}
			}
		}

		/// <summary>
		/// True only when the follower has stopped on its preceding character's tile.
		/// </summary>
		internal bool gather
		{
			get { return (!this.moving && this.pos(this.preceding_character.x, this.preceding_character.y)); }
		}

		#region Binary Serialization
		/// <summary>
		/// Only member_index is stored, so the character each follower chases is found again on the
		/// next chase.
		/// </summary>
		public override void binary_read(IO.BinaryReader br)
		{
			base.binary_read(br);
			this.member_index = br.ReadInt32();
		}

		public override void binary_write(IO.BinaryWriter bw)
		{
			base.binary_write(bw);
			bw.Write(this.member_index);
		}
		#endregion
	}
}
