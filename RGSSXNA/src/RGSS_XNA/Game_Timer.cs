using System.IO;
using GenericsPlus;

namespace RGSS_XNA
{
	/// <summary>
	/// The countdown timer of event command 124, counted in frames.
	/// </summary>
	public class Game_Timer : IBinarizable
	{
		int count;
		bool _working;

		public Game_Timer() { }

		/// <summary>
		/// Counts down once per frame while working; reaching 0 aborts a running battle.
		/// </summary>
		internal void update()
		{
			if (_working && count > 0)
			{
				count -= 1;
				if (count == 0) on_expire();
			}
		}
		internal void start(int count)
		{
			this.count = count;
			_working = true;
		}
		internal void stop() { _working = false; }
		internal bool working { get { return _working; } }
		internal int sec { get { return count / Graphics.frame_rate; } }
		internal void on_expire() { BattleManager.abort(); }

		#region IBinarizable implementation
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(count);
			bw.Write(_working);
		}
		public void binary_read(BinaryReader br)
		{
			count = br.ReadInt32();
			_working = br.ReadBoolean();
		}
		#endregion IBinarizable implementation
	}
}
