/*
 * Static settings for choosing a difficulty: four display labels, multipliers for three of them, a
 * prompt text, a menu flag, a sound effect name and a switch number.
 */
namespace RGSS_XNA
{
	public static class TODDDIFFICULTY
	{
		public static string EASYT = "Easy";
		public static string NORMALT = "Normal";
		public static string HEROICT = "Hard";
		public static string HARDT = "Legendary";
		public static float EASYM = 0.75f;
		public static float HEROICM = 1.25f;
		public static float HARDM = 1.5f;
		public static string TEXT = "Please select a difficulty:";
		public static bool MENU = false;
		public static string SE = "Darkness8";
		public static int SWITCH = 5;
	} 
}
