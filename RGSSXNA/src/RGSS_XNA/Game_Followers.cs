/*
 * Holds the chain of party followers. The first follower trails the leader and each later one
 * trails the follower created before it. move works through the chain from the back, so each
 * follower chases its predecessor before that one steps. A gather request keeps stepping the
 * visible followers until all of them stand on their predecessors' tiles. Only visible followers
 * count for moving, gathering and collision.
 */
using System;
using System.Linq;

using GenericsPlus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Object = System.Object;
using IO = System.IO;

namespace RGSS_XNA
{
    public class Game_Followers : IBinarizable
    {
        #region Memebers
        public bool       visible;
        public RList<Game_Follower> data;
        /// <summary>
        /// Set by gather and cleared in update once every visible follower has reached its
        /// predecessor's tile.
        /// </summary>
        public bool       _gathering;
        #endregion
        #region Initialize
        public Game_Followers() { }

        /// <summary>
        /// The first follower trails the leader, and each one added after it trails the last one
        /// already in data. Without a party, only the first follower is created.
        /// </summary>
        internal Game_Followers(Game_Character leader)
        {
            this.visible = Globals.data_system.opt_followers;
            this._gathering = false;
            this.data = new RList<Game_Follower>();
            this.data.push(new Game_Follower(1, leader));
            if (Globals.game_party != null)
            {
                GM.From_To(2, Globals.game_party.max_battle_members).
                each(delegate(int index){
                    data.push(new Game_Follower(
                            index, this.data[this.data.Count - 1]));
                });
            }
        }
        #endregion
        #region Accessor
        internal Game_Follower this[int index]
        {
            get { return this.data[index]; }
        }
        #endregion
        #region Operations
        public void Each (Action<Game_Follower> action)
        {
            if (action != null) this.data.each(
                delegate(Game_Follower follower) { action(follower); } );
        }

        /// <summary>
        /// Used by move so that rear followers step toward their predecessors before those
        /// predecessors move.
        /// </summary>
        public void Reverse_each(Action<Game_Follower> action)
        {
            if (action != null) this.data.reverse.each(
                delegate(Game_Follower follower) { action(follower); });
        }

        public void refresh()
        {
            Each(delegate(Game_Follower follower){
                follower.refresh();
            });
        }

        /// <summary>
        /// While gathering, a new step is ordered only when no visible follower is moving, and
        /// gathering ends once all of them have gathered; every follower then updates.
        /// </summary>
        public void update()
        {
            if (this.gathering)
            {
                if(!this.moving) this.move();
                if (this.is_gather) this._gathering = false;
            }
            this.Each(delegate(Game_Follower follower)
            {
                follower.update();
            });
        }

        public void move()
        {
            Reverse_each(delegate(Game_Follower follower){
                follower.chase_preceding_character();
            });
        }

        /// <summary>
        /// Puts every follower on one tile with one direction, so the chain rebuilds from the
        /// player's spot.
        /// </summary>
        public void synchronize(int x, int y, int d)
        {
            Each(delegate(Game_Follower follower)
            {
                follower.moveto(x, y);
                follower.set_direction(d);
            });
        }

        public void gather()
        {
            this._gathering = true;
        }

        internal bool gathering
        {
            get { return this._gathering; }
        }

		/// <summary>
		/// Keeps only followers whose visible is true.
		/// </summary>
		internal RList<Game_Follower> visible_followers
		{
			get
			{
				return this.data.Select(
					delegate(Game_Follower follower)
					{
						return follower.visible;
					}
				);
			}
		}

		internal bool moving
		{
			get { 
				return this.visible_followers.Any(
					delegate(Game_Follower follower)
					{
						return follower.moving;
					}
				);
			}
		}

		internal bool is_gather
		{
			get {
				return this.visible_followers.All(
					delegate(Game_Follower follower)
					{
						return follower.gather;
					}
				);
			}
		}

		/// <summary>
		/// Only visible followers block the tile.
		/// </summary>
		internal bool collide(int x, int y)
		{
			return this.visible_followers.Any(
					delegate(Game_Follower follower)
					{
						return follower.pos(x, y);
					}
				);
		}
        #endregion
        #region Binary Serialization
        /// <summary>
        /// The field order must match binary_read.
        /// </summary>
        public void binary_write(IO.BinaryWriter bw)
        {
            bw.Write(this.visible);
            bw.Write(this.data);
            bw.Write(this._gathering);
        }

        public void binary_read(IO.BinaryReader br)
        {
            this.visible    = br.ReadBoolean();
            this.data       = br.Read<RList<Game_Follower>>();
            this._gathering = br.ReadBoolean();
        }
        #endregion
    }
}
