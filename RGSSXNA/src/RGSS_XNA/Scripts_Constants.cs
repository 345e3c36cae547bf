/*
 * Holds three static tuning values that other code reads by name.
 */
namespace RGSS_XNA
{
	internal static class Scripts_Constants
	{
		public static int StairsRegionID = 10;
		public static int StairsOffset = 4;
		public static int CharAnimSpeed = 2;
	} 
}
