using System.IO;
using GenericsPlus;

namespace RGSS_XNA
{
	/// <summary>
	/// One party member's walking graphic, kept in a save header for the file list.
	/// </summary>
	public class SaveFile_Character : IBinarizable
	{
		public string character_name = "";
		public int character_index;
		public SaveFile_Character() { }
		public SaveFile_Character(string character_name, int character_index)
		{
			this.character_name = character_name;
			this.character_index = character_index;
		}
		#region IBinarizable implementation
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(character_name);
			bw.Write(character_index);
		}
		public void binary_read(BinaryReader br)
		{
			character_name = br.ReadString();
			character_index = br.ReadInt32();
		}
		#endregion IBinarizable implementation
	}
}
