/*
 * Event variables kept in one dictionary that is written to and read back from saves; every set
 * through the indexer flags the current map for a refresh.
 */
using System.IO;
using GenericsPlus;

namespace RGSS_XNA
{
	/// <summary>
	/// Variables by id; an id that was never set reads as 0.
	/// </summary>
	public class Game_Variables : IBinarizable
	{
		public SDictionary<int, int> data;
		public Game_Variables() { data = new SDictionary<int, int>(); }
		public int this[int variable_id]
		{
			get { return data.ContainsKey(variable_id) ? data[variable_id] : 0; }
			set
			{
				data[variable_id] = value;
				// The map is flagged even when the new value equals the old one.
				on_change();
			}
		}
		public void on_change()
		{
			// Globals.game_map must already exist before any variable is set.
			Globals.game_map.need_refresh = true;
		}
		#region IBinarizable implementation
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(data);
		}
		public void binary_read(BinaryReader br)
		{
			br.Read(ref data);
		}
		#endregion IBinarizable implementation
	}
}
