/*
 * Packs two small integers into one int key and unpacks it again, alongside lookup tables for tile
 * swapping.
 */
namespace RGSS_XNA {
	public static class TH {
		public static int calc_pos_index(int x, int y) {
			// The round trip holds for 0 <= y < 10000: x=3, y=42 gives 30042, and calc_pos(30042)
			// yields 3 and 42 again.
			return (x * 10000) + y;
		}
		public static int calc_region_index(int rid, int layer) {
			// layer must stay within 0..9 for calc_region to recover it: rid 7, layer 2 gives 72.
			return (rid * 10) + layer;
		}
		public static void calc_pos(int key, out int x, out int y) {
			x = key / 10000;
			y = key - (x * 10000);
		}
		public static void calc_region(int key, out int rid, out int layer) {
			rid = key / 10;
			layer = key - (rid * 10);
		}
		public static class Tile_Swap {
			public static GenericsPlus.RDictionary<char, int> Tileset_Map = new GenericsPlus.RDictionary<char, int>() {
				{'A', 0},
				{'B', 1},
				{'C', 2},
				{'D', 3},
				{'E', 4}
			};
			public static int[] ID_Keys = new int[]{128, 80, 48, 16, 0};

			public static GenericsPlus.RDictionary<int, int[]> ID_Table = new GenericsPlus.RDictionary<int, int[]>() {
				{0, new int[]{48, 2048}},
				{16, new int[]{48, 2816}},
				{48, new int[]{48, 4352}},
				{80, new int[]{48, 5888}},
				{128, new int[]{1, 1536}}
			};
		}   
	}
}
