/*
 * Builds a scrolling tile map from a three-dimensional map table and nine tileset bitmaps, baking
 * the cells into a grid of cached render-target atlases. After map data is set, the first update
 * calls CreateTiles, which turns each map value into a per-cell Tile; autotiles are composed from
 * 16-pixel quarters into small render targets and cached by map value in autoTileDic.
 * CreateMaxiTile then bakes blocks of sizeInTiles × sizeInTiles cells into atlases, one for lower
 * layers and one for layers drawn over characters. Each update advances the animation frame and,
 * through Threading.BlockOnUIThread, builds, shifts or rebuilds the atlas grid as ox and oy
 * change. Setting new map data or calling refresh or dispose goes through clear, which releases
 * everything so the next update starts over.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GenericsPlus;

namespace RGSS_XNA {
	
	public partial class Tilemap {
		/// <summary>
		/// CreateTiles reads index 0 for A1 autotiles, 1 for A2, 2 for A3, 3 for A4, 4 for A5, and
		/// 5 to 8 for the B to E sheets.
		/// </summary>
		public Bitmap[] bitmaps = new Bitmap[9];
		
		/// <summary>
		/// Tile ID ranges: each first value is inclusive and each last value exclusive, as the
		/// comparisons in CreateTiles and the isTile helpers use them. A map value of 0 is an empty
		/// cell.
		/// </summary>
		static private int firstTileB = 1;
		static private int lastTileB = 256;
		static private int firstTileC = 256;
		static private int lastTileC = 512;
		static private int firstTileD = 512;
		static private int lastTileD = 768;
		static private int firstTileE = 768;
		static private int lastTileE = 1024;
		static private int firstTileA5 = 1536;
		static private int lastTileA5 = 1664;
		static private int firstTileA1 = 2048;
		static private int lastTileA1 = 2816;
		static private int firstTileA2 = 2816;
		static private int lastTileA2 = 4352;
		static private int firstTileA3 = 4352;
		static private int lastTileA3 = 5888;
		/// <summary>
		/// A4 has no upper bound, so every value from here up counts as A4.
		/// </summary>
		static private int firstTileA4 = 5888;
		
		/// <summary>
		/// Shared by every Tilemap. It is a 128×128 target holding 16 shadow patterns in a 4×4 grid
		/// of 32-pixel cells. The first constructor creates it, and resume releases it so the next
		/// constructor builds it again.
		/// </summary>
		public static Texture2D shadow_atlas;
		
		/// <summary>
		/// Indexed by tile ID. Bit 128 makes A2 autotiles use the table layout, and getLayer reads
		/// bits 1 and 16.
		/// </summary>
		public Table flags;
		/// <summary>
		/// Cells per side of one atlas block; with 32-pixel tiles, 4 gives 128-pixel atlases.
		/// </summary>
		public int sizeInTiles = 4;
		/// <summary>
		/// Block column and row that the top-left grid slot showed at the last update. A value of
		/// -1, set by clear, forces a full InitializeGrid.
		/// </summary>
		private int lastI=-1, lastJ=-1;
		/// <summary>
		/// Counts updates. pattern advances once the count passes 24, so once every 25 calls,
		/// cycling 0 to 3.
		/// </summary>
		private int anime_count = 0;
		private int pattern = 0;
		/// <summary>
		/// Ping-pong frame: pattern 0, 1, 2, 3 gives 0, 1, 2, 1.
		/// </summary>
		private int d_pattern = 0;
		/// <summary>
		/// Filled by CreateTiles and read when baking atlases. It stays null until the first update
		/// after map data is set.
		/// </summary>
		private Tile[, ,] tiles; //Individual tiles. Too lag heavy and taking too memory to use raw. Only for reference or getting section of the map.
		public bool disposed = false;
		
		public Viewport viewport;
		
		public bool visible = true;
		public int ox;
		public int oy;
		
		/// <summary>
		/// Each array holds an exclusive lower z, an inclusive upper z, and the z given to the
		/// baked atlas. For example, a cell at z 40 falls in (0, 65] and goes into the lower atlas
		/// at z 0. A cell at z 160 falls in (65, 200] and goes into the upper atlas at z 200.
		/// </summary>
		private int[] lowestLayerBounds = new int[] { 0, 65, 0 };
		private int[] highestLayerBounds = new int[] { 65, 200, 200 };
		
		private Rectangle draw_animated_source = Rectangle.Empty;
		
		/// <summary>
		/// A 32×32 window into shadow_atlas; CreateMaxiTile moves its X and Y to the cell chosen by
		/// each tile's shadow index.
		/// </summary>
		private Rectangle shadow_source = new Rectangle(32, 96, 32, 32);
		
		/// <summary>
		/// Number of blocks covering the whole map, rounded up (17 cells with sizeInTiles 4 gives
		/// 5). Block indices wrap modulo these values.
		/// </summary>
		public int sizeinMaxiTilesX;
		public int sizeinMaxiTilesY;
		/// <summary>
		/// Dimensions of the on-screen block grid. MaxiTiles is indexed [column, row, 0 for the
		/// lower atlas or 1 for the upper atlas].
		/// </summary>
		private int MTsizex;
		private int MTsizey;
		private Tile[, ,] MaxiTiles;
		
		private Table _map_data;
		
		/// <summary>
		/// Pixel size of one cell. CreateTiles assigns 32 again on each branch, and every pixel
		/// position here is derived from it.
		/// </summary>
		private int tileSize = 32;
		
		
		/// <summary>
		/// Maps a map value to the first Tile built for it. Later cells with the same autotile ID
		/// reuse its texture instead of composing a new render target. clear empties it.
		/// </summary>
		private Dictionary<int, Tile> autoTileDic = new Dictionary<int, Tile>();
		
		/// <summary>
		/// Must run before a new Tilemap is constructed if the shared shadow atlas has to be
		/// rebuilt; it only disposes the atlas and nulls the field.
		/// </summary>
		public static void resume(){
			if ( shadow_atlas != null ) {
				shadow_atlas.Dispose();
				shadow_atlas = null;
			}
		}
		
		/// <summary>
		/// `viewport` is used only for the baked atlases. Per-cell Tiles are attached to the shared
		/// fake viewport, which is created once with sorting bypassed. The shadow atlas needs the
		/// graphics device, so it is built on the UI thread.
		/// </summary>
		public Tilemap(Viewport viewport) {
			
			this.viewport = viewport;
			
			if ( fake_viewport == null ) {
				fake_viewport = new Viewport("Fake");
				fake_viewport.disconnect();
				fake_viewport.bypassSorting = true;
			}
			
			if ( shadow_atlas == null ) {
				Threading.BlockOnUIThread(delegate {
						create_shadow_atlas();
					});
			
			}
		}
		
		/// <summary>
		/// Each pattern index i is a four-bit mask of darkened 16×16 quarters: 1 top-left, 2
		/// top-right, 4 bottom-left, 8 bottom-right. Pattern i is placed at cell (i%4, i/4). For
		/// example, i = 5 lands at (32, 32) and darkens its top-left and bottom-left quarters. The
		/// color is black at alpha 127.
		/// </summary>
		private void create_shadow_atlas(){
			
			Texture2D square = new Texture2D(Graphics.Device, 1,1);
			square.SetData<Microsoft.Xna.Framework.Color>(new Microsoft.Xna.Framework.Color[]{(Microsoft.Xna.Framework.Color)new Color(0,0,0,127)});
			
			// PreserveContents keeps the drawn patterns after restoreRenderTarget switches away
			// from this target.
			shadow_atlas = new RenderTarget2D(Graphics.Device, 128, 128, false, SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.PreserveContents);
			Graphics.SetRenderTarget(shadow_atlas as RenderTarget2D);
			Graphics.Device.Clear(Microsoft.Xna.Framework.Color.Transparent);
			
			int basex, basey;
			Rectangle temp_source = new Rectangle(0,0,16,16);
			
			Graphics.SpriteBatch.Begin();
			for ( int i = 0; i < 16; i++ ) {
				basex = (i%4)  * 32;
				basey = (i/4) * 32;
				//Writing down the matrix representation will make things more clean.
				if ( ( i & 1 ) != 0 ) {
					Graphics.SpriteBatch.Draw(square, new Vector2(basex, basey), temp_source, Color.White);
				}
				if ( ( i & 2 ) != 0 ) {
					Graphics.SpriteBatch.Draw(square, new Vector2(basex + 16, basey), temp_source, Color.White);
				}
				if ( ( i & 4 ) != 0 ) {
					Graphics.SpriteBatch.Draw(square, new Vector2(basex, basey + 16), temp_source, Color.White);
				}
				if ( ( i & 8 ) != 0 ) {
					Graphics.SpriteBatch.Draw(square, new Vector2(basex + 16, basey + 16), temp_source, Color.White);
				}
			}
			Graphics.SpriteBatch.End();
			
			Graphics.restoreRenderTarget();
		}
		
		//Dispose
		public void dispose() {
			if (disposed) {
				return;
			}
			
			clear();
			
			disposed = true;
		}
		//Clear
		public void clear() {
			lastI = -1;
			lastJ = -1;
			
			Tile tempTile;
			if ( tiles != null ) {
				foreach ( Tile tile in tiles ) {
					if ( tile != null ) {
						tile.dispose(bitmaps);
					}
				}
			}
			
			tiles = null;
			
			if ( MaxiTiles != null ) {
				foreach ( Tile tile in MaxiTiles ) {
					tempTile = tile;
					tempTile.dispose(bitmaps);
				}
			}
			
			autoTileDic.Clear();
			MaxiTiles = null;
		}
		//Update
		public void update() {
			
			anime_count++;
			if(anime_count > 24){
				pattern = (pattern+1) % 4;
				anime_count = 0;
			}
			
			d_pattern = pattern < 3 ? pattern : 1;
			
			Threading.BlockOnUIThread(delegate{
					update_tile_grid();
				});
		}
		
		/// <summary>
		/// On the first call after clear, this sizes the grid to the screen or the map, whichever
		/// is smaller. It rounds up to whole blocks and adds one more block when the map is larger.
		/// For example, a 544-pixel-wide screen gives 17 tiles; a 40-wide map makes min 17, which
		/// is 5 blocks; the map needs 10, so MTsizex becomes 6. The extra block keeps a view that
		/// straddles block edges covered.
		/// </summary>
		private void update_tile_grid() {
			int calculatedSizeX;
			if (MaxiTiles == null) {
				int count = 0;
				calculatedSizeX = Math.Min(map_data.sizex, Graphics.width/ tileSize);
				count = (calculatedSizeX + sizeInTiles - 1) / sizeInTiles;
				MTsizex = count;
				if (MTsizex < (map_data.sizex + sizeInTiles - 1) / sizeInTiles) {
					MTsizex++;
				}
				
				calculatedSizeX = Math.Min(map_data.sizey, Graphics.height / tileSize);
				count = (calculatedSizeX + sizeInTiles - 1) / sizeInTiles;
				MTsizey = count;
				if (MTsizey < (map_data.sizey - 1 + sizeInTiles) / sizeInTiles) {
					MTsizey++;
				}
				
				MaxiTiles = new Tile[MTsizex,MTsizey,2];
				
				CreateTiles();
			}
			
			int i, j;
			// A jump of more than one block in either direction rebuilds the whole grid. A step of
			// exactly one block, allowing for wrap-around, shifts the grid and builds only the new
			// row or column.
			if (lastI == -1 || lastJ == -1) {
				InitializeGrid(ox, oy);
			} else {
				i = ox / tileSize / sizeInTiles;
				j = oy / tileSize / sizeInTiles;

				if (Extensions.abs(i - lastI) > 1 || Extensions.abs(j - lastJ) > 1) {
					DisposeGrid();
					
					InitializeGrid(ox, oy);
				} else {
					// Moving to a higher block column drops column 0 (ShiftGridLeft), and moving
					// to a lower one drops the last column (ShiftGridRight). The old row lastJ is
					// used here. lastI is updated before the vertical shift, so the new row is
					// built at the new column.
					if (i == (lastI + 1 + sizeinMaxiTilesX) % sizeinMaxiTilesX) {
						ShiftGridLeft(i, lastJ);
					} else if (i == (lastI - 1 + sizeinMaxiTilesX) % sizeinMaxiTilesX) {
						ShiftGridRight(i, lastJ);
					}

					lastI = i;

					if (j == (lastJ + 1 + sizeinMaxiTilesY) % sizeinMaxiTilesY) {
						ShiftGridUp(i, j);
					} else if (j == (lastJ - 1 + sizeinMaxiTilesY) % sizeinMaxiTilesY) {
						ShiftGridDown(i, j);
					}

					lastJ = j;
				}
			}
			// Same value as d_pattern. It is passed to every non-empty atlas along with the scroll
			// and the map size in pixels.
			int animatedPattern = pattern < 3 ? pattern : 1;
			
			int mapsizex = 32 * _map_data.sizex;
			int mapsizey = 32 * _map_data.sizey;
			foreach(Tile maxi in MaxiTiles){
				if(maxi != null && maxi.bitmap != null){
					maxi.update_loop_xy(ox, oy, mapsizex, mapsizey, animatedPattern);
				}
			}
		}
		
		public void Propertiesbitmaps(int index) {
		}
		//Table
		public Table map_data {
			get {
				return _map_data;
			}
			set {
				if (_map_data != value) {
					clear();

					_map_data = value;

					sizeinMaxiTilesX = map_data.sizex / sizeInTiles + (map_data.sizex % sizeInTiles > 0 ? 1 : 0);
					sizeinMaxiTilesY = map_data.sizey / sizeInTiles + (map_data.sizey % sizeInTiles > 0 ? 1 : 0);
				}
			}
		}

		public void Initialize() {
			
		}

		/// <summary>
		/// A3 and A4 autotiles count as shadow casters.
		/// </summary>
		private bool isShadowCaster(int mapValue) {
			if (isTileA3(mapValue) || isTileA4(mapValue)) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// A2 and A5 tiles count as shadow receivers.
		/// </summary>
		private bool isShadowReceiver(int mapValue) {
			if (isTileA2(mapValue) || isTileA5(mapValue)) {
				return true;
			}

			return false;
		}

		private bool isTileA2(int mapValue) {
			return mapValue >= firstTileA2 && mapValue < lastTileA2;
		}

		private bool isTileA3(int mapValue) {
			return mapValue >= firstTileA3 && mapValue < lastTileA3;
		}

		private bool isTileA4(int mapValue) {
			return mapValue >= firstTileA4;
		}
		
		private bool isTileA5(int mapValue) {
			return mapValue >= firstTileA5 && mapValue < lastTileA5;
		}
		
		//Create all tiles.
		private void CreateTiles() {
			tiles = new Tile[map_data.sizex, map_data.sizey, map_data.sizez];

			int x, y;
			Point animatedOff = Point.Zero;
			Rectangle srcRect = new Rectangle(0, 0, 32, 32);

			int currentValue = -1;
			int mapValue = 0;
			int layer = 100;
			int tileset_index = 0;
			for (int i = 0; i < map_data.sizex; i++) {
				x = i * tileSize;

				for (int j = 0; j < map_data.sizey; j++) {
					
					y = j * tileSize;

					for (int k = 0; k < map_data.sizez-1; k++) {

						mapValue = map_data.getValue(i, j, k);

						bool above = ((flags[mapValue, 0, 0] & 128) != 0);   //acima
						int btile = 0;
						if (k==1) btile = map_data[i, j, 3] % 16;
						
						// An empty layer-1 cell that still has a shadow gets a Tile with no bitmap
						// at z 30, so the shadow is still baked into the atlas.
						if (mapValue == 0) {
							if (btile != 0) 
								tiles[i, j, k] = new Tile(null,x, y, 30, srcRect, Point.Zero, btile, false, fake_viewport);
							continue;
						}
						
						animatedOff = Point.Zero;
						int[] temp_indexes = new int[]{i, j, k};
						currentValue = -1;
						layer = getLayer(k, mapValue);
						tileset_index = 0;
						
						tileSize = 32;
						
						srcRect.Width = tileSize;
						srcRect.Height = tileSize;
						
						// Sheets B to E hold 256 IDs each. Indices below 128 fill an 8-column left
						// half, and higher ones continue in columns 8 to 15 from the top. For
						// example, index 130 gives row 130/8 − 16 = 0 and column 2 + 8 = 10, so
						// the source is (320, 0).
						if (mapValue >= firstTileB && mapValue < lastTileB) {
							tileSize = 32;
							tileset_index = mapValue;
							
							if (tileset_index < 128) {
								srcRect.Y = tileset_index/8 * tileSize;
								srcRect.X = tileset_index%8 * tileSize;
							} else {
								srcRect.Y = (tileset_index/8 - 16) * tileSize;
								srcRect.X = (tileset_index%8 + 8) * tileSize;
							}
							
							// check_bitmap returns null when the source lies outside the sheet.
							// The baked atlas then skips the Tile unless it carries a shadow.
							tiles[i, j, k] = new Tile(check_bitmap(5, srcRect), x, y, layer, srcRect, animatedOff, btile, false, fake_viewport);
						} else if (mapValue >= firstTileC && mapValue < lastTileC) {
							tileSize = 32;
							tileset_index = mapValue - firstTileC;
							
							if (tileset_index < 128) {
								srcRect.Y = tileset_index/8 * tileSize;
								srcRect.X = tileset_index%8 * tileSize;
							} else {
								srcRect.Y = (tileset_index/8 - 16) * tileSize;
								srcRect.X = (tileset_index%8 + 8) * tileSize;
							}
							
							tiles[i, j, k] = new Tile(check_bitmap(6, srcRect), x, y, layer, srcRect, animatedOff, btile, false, fake_viewport);
						} else if (mapValue >= firstTileD && mapValue < lastTileD) {
							tileSize = 32;
							tileset_index = mapValue - 512;
							
							if (tileset_index < 128) {
								srcRect.Y = tileset_index/8 * tileSize;
								srcRect.X = tileset_index%8 * tileSize;
							} else {
								srcRect.Y = (tileset_index/8 - 16) * tileSize;
								srcRect.X = (tileset_index%8 + 8) * tileSize;
							}
							
							tiles[i, j, k] = new Tile(check_bitmap(7, srcRect), x, y, layer, srcRect, animatedOff, btile, false, fake_viewport);
						} else if (mapValue >= firstTileE && mapValue < lastTileE) {
							tileSize = 32;
							
							tileset_index = mapValue - firstTileE;
							
							if (tileset_index < 128) {
								srcRect.Y = tileset_index/8 * tileSize;
								srcRect.X = tileset_index%8 * tileSize;
							} else {
								srcRect.Y = (tileset_index/8 - 16) * tileSize;
								srcRect.X = (tileset_index%8 + 8) * tileSize;
							}
							
							tiles[i, j, k] = new Tile(check_bitmap(8, srcRect), x, y, layer, srcRect, animatedOff, btile, false, fake_viewport);
						} else if (mapValue >= firstTileA5 && mapValue < lastTileA5) {
							tileset_index = mapValue - firstTileA5;

							if(tileset_index >= 0 && tileset_index < 128) {
								tileSize = 32;
								srcRect.Y = tileset_index/8 * tileSize;
								srcRect.X = tileset_index%8 * tileSize;

								tiles[i, j, k] = new Tile(check_bitmap(4, srcRect), x, y, layer, srcRect, animatedOff, btile, false, fake_viewport);
							}
						} else if (autoTileDic.ContainsKey(mapValue)) {
							Tile t = autoTileDic[mapValue];
							tiles[i, j, k] = new Tile((Texture2D) t.bitmap, x, y, layer, (Rectangle) t.src_rect, t.animation_off, btile, true, fake_viewport);
						} else if (mapValue >= firstTileA1 && mapValue < lastTileA1) {
							tileset_index = mapValue - firstTileA1;
							currentValue = tileset_index % 48;

							if (tileset_index >= 0 && tileset_index < firstTileA5) {
								tileSize = 32;
								srcRect.X = (tileset_index / 48 / 4 % 2) * tileSize*8;
								srcRect.Y = (tileset_index / 48 / 4 / 2) * tileSize*6;
								int temp_count = tileset_index / 48 % 4;
								srcRect.Width = 2*tileSize;
								srcRect.Height = 3*tileSize;
								
								// Only the first group uses this layout: slots 0 and 1 are
								// animated blocks at rows 0 and 3, with frames 64 pixels apart
								// horizontally. Slots 2 and 3 sit 6 tiles to the right and are not
								// animated.
								if ( srcRect.X == 0 && srcRect.Y == 0 ) {
									switch ( temp_count ) {
										case 0 :
											srcRect.Y = srcRect.Y + 0 * tileSize;
											srcRect.X = srcRect.X + 0 * tileSize;
											animatedOff = new Point ( 2*tileSize, 0 );
											break;
										case 1 :
											srcRect.Y =  srcRect.Y + 3 * tileSize;
											srcRect.X =  srcRect.X + 0 * tileSize;
											animatedOff = new Point ( 2*tileSize, 0 );
											break;
										case 2 :
											srcRect.Y =  srcRect.Y + 0 * tileSize;
											srcRect.X =  srcRect.X + 6 * tileSize;
											break;
										case 3 :
											srcRect.Y =  srcRect.Y + 3 * tileSize;
											srcRect.X =  srcRect.X + 6 * tileSize;
											break;
									}
								} else {
									switch ( temp_count ) {
										case 0 :
											animatedOff = new Point(2*tileSize, 0);
											break;
										case 2 :
											srcRect.Y =  srcRect.Y + 3 * tileSize;
											animatedOff = new Point(2*tileSize, 0);
											break;									
										case 1 :
											animatedOff = new Point(0, tileSize);
											srcRect.X =  srcRect.X + 6 * tileSize;
											srcRect.Width = 2*tileSize;
											srcRect.Height = 1*tileSize;
											break;
										case 3 :
											srcRect.Y =  srcRect.Y + 3 * tileSize;
											animatedOff = new Point(0, tileSize);
											srcRect.X =  srcRect.X + 6 * tileSize;
											srcRect.Width = 2*tileSize;
											srcRect.Height = 1*tileSize;										
											break;

									}
								}
								drawAutotile(bitmaps[0], x, y, layer, srcRect, currentValue, animatedOff, btile, temp_indexes, mapValue);
							}
						} else if (isTileA2(mapValue)) {
							tileset_index = mapValue - firstTileA2;
							currentValue = tileset_index%48;
							//if tileset_index is negative, we could end up in A1 here. (Occured in Pokemon Essentials)
							if (tileset_index >= 0 && tileset_index < firstTileA5) {
								tileSize = 32;
								// A2 autotiles are 64×96 blocks, 8 per row. For example, autotile
								// 9 starts at (64, 96). With flag bit 128 set, the table layout is
								// composed instead.
								srcRect.Y = tileset_index/48/8 * 3*tileSize;
								srcRect.X = tileset_index/48%8 * 2*tileSize;
								srcRect.Width = 2*tileSize;
								srcRect.Height = 3*tileSize;
								if(above){
									drawAutotileTable(bitmaps[1], x, y, layer, srcRect, currentValue, animatedOff, btile, temp_indexes, mapValue);
								} else {
									drawAutotile(bitmaps[1], x, y, layer, srcRect, currentValue, animatedOff, btile, temp_indexes, mapValue);
								}
								
							}
						} else if (isTileA3(mapValue)) {	
							tileset_index = mapValue - firstTileA3;
							currentValue = tileset_index%48;
							if (tileset_index >= 0 && tileset_index < firstTileA5) {
								tileSize = 32;
								// A3 autotiles are 64×64 blocks, 8 per row, so drawAutotile picks
								// the square table for them.
								srcRect.Y = tileset_index/48/8 * 2*tileSize;
								srcRect.X = tileset_index/48%8 * 2*tileSize;
								srcRect.Width = 2*tileSize;
								srcRect.Height = 2*tileSize;
								drawAutotile(bitmaps[2], x, y, layer, srcRect, currentValue, animatedOff, btile, temp_indexes, mapValue);
							}
						} else if (isTileA4(mapValue)) {
							tileSize = 32;
							srcRect.Width = tileSize*2;
							
							// The A4 ID ranges step by 384 (8 autotiles × 48 variants). Their
							// bands alternate between 96-pixel-tall blocks at tile rows 0, 5 and
							// 10 and 64-pixel-tall blocks at rows 3, 8 and 13.
							if (mapValue >= 7808) {
								tileset_index = mapValue - 7808;
								srcRect.Y = 13 * tileSize;
								srcRect.Height = tileSize*2;
							} else
							if (mapValue >= 7424) {
								tileset_index = mapValue - 7424;
								srcRect.Y = 10 * tileSize;
								srcRect.Height = 96;
							} else
							if (mapValue >= 7040) {
								tileset_index = mapValue - 7040;
								srcRect.Y = 8 * tileSize;
								srcRect.Height = tileSize*2;
							} else
							if (mapValue >= 6656) {
								tileset_index = mapValue - 6656;
								srcRect.Y = 5 * tileSize;
								srcRect.Height = 96;
							} else
							if (mapValue >= 6272) {
								tileset_index = mapValue - 6272;
								srcRect.Y = 3 * tileSize;
								srcRect.Height = tileSize*2;
							} else
							if (mapValue >= 5888) {
								tileset_index = mapValue - 5888;
								srcRect.Y = 0;
								srcRect.Height = 96;
							}
							
							currentValue = tileset_index % 48;

							if (tileset_index >= 0 && tileset_index < firstTileA5) {
								srcRect.X = tileset_index/48*2*tileSize;
								drawAutotile(bitmaps[3], x, y, layer, srcRect, currentValue, animatedOff, btile, temp_indexes, mapValue);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns sheet p when the source rectangle's top-left corner lies inside it, otherwise
		/// null. Only the corner is checked, not the full rectangle.
		/// </summary>
		private Texture2D check_bitmap(int p, Rectangle source) {
			Bitmap bitmap = bitmaps[p];
			if ( source.X < bitmap.width && source.Y < bitmap.height ) {
				return bitmap;
			} else {
				return null;
			}
		}
		
		/// <summary>
		/// Bakes one block into a render target and returns it wrapped in a Tile placed at the
		/// block's pixel position. Block indices wrap modulo the map's block counts. Here i runs
		/// over map columns (x) and j over map rows (y), even though the bounds are named the other
		/// way round.
		/// </summary>
		private Tile CreateMaxiTile(int ii, int jj, bool overCharacters) {
			ii = ii % sizeinMaxiTilesX;
			jj = jj % sizeinMaxiTilesY;

			int maxiTileSize = sizeInTiles * tileSize;
			
			Rectangle reference = new Rectangle(ii * maxiTileSize, jj * maxiTileSize, maxiTileSize, maxiTileSize);

			Rectangle bufferRect = new Rectangle(0, 0, maxiTileSize, maxiTileSize);

			int[] z = overCharacters ? highestLayerBounds : lowestLayerBounds;
			
			int tile_count = 0;
			
			Rectangle destination = new Rectangle();
			
			int srcX = reference.X;
			int srcY = reference.Y;
			
			int iLower = ((int) Math.Floor((double) reference.Y / tileSize));
			int iUpper = iLower + sizeInTiles;
			int jLower = ((int) Math.Floor((double) reference.X / tileSize));
			int jUpper = jLower + sizeInTiles;
			
			bool animated_tile = false;
			// Pre-scan of all layers: one animated tile inside the z band is enough to make the
			// atlas three frames wide.
			for (int i = jLower; i < jUpper; i++) {
				for (int j = iLower; j < iUpper; j++) {
					for (int k = 0; k < map_data.sizez; k++) {
						if(tiles[i % map_data.sizex, j % map_data.sizey, k] != null && tiles[i % map_data.sizex, j % map_data.sizey, k].animated) {
							if(tiles[i % map_data.sizex, j % map_data.sizey, k].z > z[0] && tiles[i % map_data.sizex, j % map_data.sizey, k].z <= z[1]) {
								animated_tile = true;
								break;
							}
						}
					}
					if(animated_tile) break;
				}
				if(animated_tile)break;
			}
			
			RenderTarget2D tileAtlas;
			int copies_count = 1;
			
			// Animated atlases hold three copies of the block side by side, one per frame, and the
			// returned Tile steps maxiTileSize pixels per frame.
			if(animated_tile){
				tileAtlas = new RenderTarget2D(Graphics.Device, maxiTileSize * 3, maxiTileSize);
				copies_count = 3;
			} else {
				tileAtlas = new RenderTarget2D(Graphics.Device, maxiTileSize, maxiTileSize);
			}
			
			
			Graphics.Device.SetRenderTarget(tileAtlas);
			Graphics.Device.Clear(Color.Transparent);
			
			Graphics.SpriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
			
			// Starts inverted so the first drawn tile sets the box. The box is then clamped to the
			// atlas and used only to test for a non-empty area.
			Rectangle bounding = new Rectangle(maxiTileSize, maxiTileSize, -maxiTileSize, -maxiTileSize);
			
			for ( int ccopy = 0; ccopy < copies_count; ccopy++ ) {
				for (int i = jLower; i < jUpper; i++) {
					int x = i%map_data.sizex;

					// Starts one row above the block, clamped at row 0. A tile taller than one
					// cell, such as a 48-pixel table autotile, can reach down into this block from
					// above.
					for (int j = Math.Max(iLower - 1, 0); j < iUpper; j++) {
						int y = j%map_data.sizey;

						for ( int k = 0; k < 3; k++ ) {
							Tile tile = tiles[x, y, k];

							if ( tile != null && ( tile.bitmap != null || tile.shadow != 0 ) && tile.z > z[0] && tile.z <= z[1]) {
								destination.Width = tileSize;
								destination.Height = tile.height;
								
								destination.X = tile.x - srcX;
								destination.Y = tile.y - srcY;
								
								//If the rectangle is outside the range of the tile-atlas, don't bother rendering up to it.
								if(destination.X > maxiTileSize || destination.X < -destination.Width || destination.Y > maxiTileSize || destination.Y < -destination.Height)continue;
								destination.X += ((int) ccopy) * maxiTileSize;
								
								// The Tile's source is moved to frame ccopy for this draw and
								// restored afterwards, so the per-cell Tile is left unchanged.
								int basex = tile.src_rect_x;	
								tile.src_rect_x += ccopy * tile.animation_off.X;
								
								tile_count++;
								
								if (ccopy == 0) {
									//This is the bounding box for the tiles that will ACTUALLY be copied to the atlas. Culling.
									int bround = bounding.Right;
									int bbottom = bounding.Bottom;
									
									bounding.X = Math.Max(Math.Min(bounding.X, destination.X), 0);
									bounding.Y = Math.Max(Math.Min(bounding.Y, destination.Y), 0);
									
									bounding.Width = Math.Min(Math.Max(bround, destination.Right), maxiTileSize) - bounding.X;
									bounding.Height = Math.Min(Math.Max(bbottom, destination.Bottom), maxiTileSize) - bounding.Y;
								}
								
								if ( tile.bitmap != null && tile.bitmap.has_texture ) {
									Graphics.SpriteBatch.Draw(tile.bitmap, destination, (Rectangle)tile.src_rect, Color.White, 0f, Vector2.Zero, SpriteEffects.None, tile.depth);
								}
								// Shadow index s selects cell (s%4, s/4) of shadow_atlas, the same
								// layout create_shadow_atlas wrote. The shadow is drawn 32 pixels
								// tall at a depth 0.01 above the tile.
								if ( tile.shadow > 0 ) {
									shadow_source.X = shadow_source.Width*(tile.shadow %4);
									shadow_source.Y = shadow_source.Height*((tile.shadow) / 4);
									
									int temp_height = destination.Height;
									destination.Height = shadow_source.Height;
									Graphics.SpriteBatch.Draw(shadow_atlas, destination, shadow_source, Color.White, 0f, Vector2.Zero, SpriteEffects.None, tile.depth + 0.01f);
									destination.Height = temp_height;
								}
								tile.src_rect_x = basex;

							}
						}
					}
				}
			}
			Graphics.SpriteBatch.End();

			//If we actually copied tiles to the atlas.
			if(tile_count > 0) {
				int bounding_width = bounding.Width;
				int bounding_height = bounding.Height;
				
				if(bounding_width*bounding_height > 0 ) {
					return new Tile(tileAtlas, reference.X, reference.Y, z[2], bufferRect, animated_tile ? new Point(maxiTileSize, 0) : Point.Zero, 0, true, viewport);
				}
			}
			
			// Otherwise the atlas is released and an empty Tile is returned, so grid slots always
			// hold a Tile.
			Graphics.Device.SetRenderTarget(null);
			tileAtlas.Dispose();
			
			return new Tile(null, reference.X, reference.Y, 0, bufferRect, Point.Zero, 0, true, viewport);
		}
		
		/// <summary>
		/// Wraps the offsets into the map before dividing, so negative scrolls still land on a
		/// valid block. For example, a 1280-pixel-wide map with ox −64 gives (−64 + 1280) % 1280 /
		/// 128 = 9. Every grid slot then gets a lower and an upper atlas.
		/// </summary>
		private void InitializeGrid(int oPosX, int oPosY) {
			lastI = (oPosX + map_data.sizex * tileSize) % (map_data.sizex * tileSize) / (tileSize * sizeInTiles);
			lastJ = (oPosY + map_data.sizey * tileSize) % (map_data.sizey * tileSize) / (tileSize * sizeInTiles);
			
			for (int i = 0; i < MTsizex; i++) {
				for (int j = 0; j < MTsizey; j++) {
					MaxiTiles[i, j, 0] = CreateMaxiTile(i + lastI, j + lastJ, false);
					MaxiTiles[i, j, 1] = CreateMaxiTile(i + lastI, j + lastJ, true);
				}
			}
		}

		/// <summary>
		/// Only disposes the slots. InitializeGrid must follow to refill them.
		/// </summary>
		private void DisposeGrid() {
			for (int i = 0; i < MTsizex; i++) {
				for (int j = 0; j < MTsizey; j++) {
					MaxiTiles[i, j, 0].dispose();
					MaxiTiles[i, j, 1].dispose();
				}
			}
		}

		/// <summary>
		/// Drops the bottom row, moves every row down one slot, and bakes a new top row at block
		/// row newJ.
		/// </summary>
		private void ShiftGridDown(int newI, int newJ) {
			for (int i = 0; i < MTsizex; i++) {
				MaxiTiles[i, MTsizey - 1, 0].dispose();
				MaxiTiles[i, MTsizey - 1, 1].dispose();

				for (int j = MTsizey - 1; j > 0; j--) {
					MaxiTiles[i, j, 0] = MaxiTiles[i, j - 1, 0];
					MaxiTiles[i, j, 1] = MaxiTiles[i, j - 1, 1];
				}
				MaxiTiles[i, 0, 0] = CreateMaxiTile(i + newI, newJ, false);
				MaxiTiles[i, 0, 1] = CreateMaxiTile(i + newI, newJ, true);
			}
		}

		/// <summary>
		/// Drops the top row, moves rows up one slot, and bakes a new bottom row at block row newJ
		/// + MTsizey − 1.
		/// </summary>
		private void ShiftGridUp(int newI, int newJ) {
			for (int i = 0; i < MTsizex; i++) {
				MaxiTiles[i, 0, 0].dispose();
				MaxiTiles[i, 0, 1].dispose();

				for (int j = 1; j < MTsizey; j++) {
					MaxiTiles[i, j - 1, 0] = MaxiTiles[i, j, 0];
					MaxiTiles[i, j - 1, 1] = MaxiTiles[i, j, 1];
				}
				MaxiTiles[i, MTsizey - 1, 0] = CreateMaxiTile(i + newI, MTsizey - 1 + newJ, false);
				MaxiTiles[i, MTsizey - 1, 1] = CreateMaxiTile(i + newI, MTsizey - 1 + newJ, true);
			}
		}

		/// <summary>
		/// Drops the last column, moves columns right one slot, and bakes a new first column at
		/// block column newI.
		/// </summary>
		private void ShiftGridRight(int newI, int newJ) {
			for (int j = 0; j < MTsizey; j++) {
				MaxiTiles[MTsizex - 1, j, 0].dispose();
				MaxiTiles[MTsizex - 1, j, 1].dispose();

				for (int i = MTsizex - 1; i > 0; i--) {
					MaxiTiles[i, j, 0] = MaxiTiles[i - 1, j, 0];
					MaxiTiles[i, j, 1] = MaxiTiles[i - 1, j, 1];
				}
				MaxiTiles[0, j, 0] = CreateMaxiTile(newI, j + newJ, false);
				MaxiTiles[0, j, 1] = CreateMaxiTile(newI, j + newJ, true);
			}
		}

		/// <summary>
		/// Drops the first column, moves columns left one slot, and bakes a new last column at
		/// block column newI + MTsizex − 1.
		/// </summary>
		private void ShiftGridLeft(int newI, int newJ) {
			for (int j = 0; j < MTsizey; j++) {
				MaxiTiles[0, j, 0].dispose();
				MaxiTiles[0, j, 1].dispose();

				for (int i = 1; i < MTsizex; i++) {
					MaxiTiles[i - 1, j, 0] = MaxiTiles[i, j, 0];
					MaxiTiles[i - 1, j, 1] = MaxiTiles[i, j, 1];
				}
				MaxiTiles[MTsizex - 1, j, 0] = CreateMaxiTile(MTsizex - 1 + newI, j + newJ, false);
				MaxiTiles[MTsizex - 1, j, 1] = CreateMaxiTile(MTsizex - 1 + newI, j + newJ, true);
			}
		}

		/// <summary>
		/// Each row, chosen by the autotile variant (ID % 48), lists 16-pixel quarters of the
		/// source block, numbered from 1 left to right in rows of four. Quarter q sits at column
		/// (q−1)%4 and row (q−1)/4, so 19 is at (32, 64). The first four entries fill top-left,
		/// top-right, bottom-left and bottom-right. Six-entry rows add a third pair for the
		/// 48-pixel-tall table piece.
		/// </summary>
		private static short[][] rectanglesTable = {
			new short[]{19,18,15,14},
			new short[]{ 3,18,15,14},
			new short[]{19, 4,15,14},
			new short[]{ 3, 4,15,14},
			new short[]{19,18,15, 8},
			new short[]{ 3,18,15, 8},
			new short[]{19, 4,15, 8},
			new short[]{ 3, 4,15, 8},
			new short[]{19,18, 7,14},
			new short[]{ 3,18, 7,14},
			new short[]{19, 4, 7,14},
			new short[]{ 1, 2,13,14},
			new short[]{19,18, 7, 8},
			new short[]{ 3,18, 7, 8},
			new short[]{19, 4, 7, 8},
			new short[]{ 3, 4, 7, 8},
			new short[]{17,18,13,14},
			new short[]{17, 4,13,14},
			new short[]{17,18,13, 8},
			new short[]{17, 4,13, 8},
			new short[]{11,10,15,14},
			new short[]{11,10,15, 8},
			new short[]{11,10, 7,14},
			new short[]{11,10, 7, 8},
			new short[]{19,20,15,16},
			new short[]{19,12, 7,16},
			new short[]{ 3,12,15,16},
			new short[]{ 3,20, 7,16},
			new short[]{19,18,15,14,23,22},
			new short[]{ 3,18,15,14,23,22},
			new short[]{19, 4,15,14,23,22},
			new short[]{ 3, 4,15,14,23,22},
			new short[]{17,20,13,16},
			new short[]{11,10,15,14,23,22},
			new short[]{ 9,10,13,14},
			new short[]{ 9,10,13, 8},
			new short[]{11,12,15,16},
			new short[]{11,12, 7,16},
			new short[]{19,20,15,16,23,24},
			new short[]{ 3,20,15,16,23,24},
			new short[]{17,18,13,14,21,22},
			new short[]{17, 4,13,14,21,22},
			new short[]{ 9,12,13,16},
			new short[]{ 9,10,13,14,21,22},
			new short[]{17,20,13,16,21,24},
			new short[]{11,12,15,16,23,24},
			new short[]{ 9,12,13,16,21,24}
		};

		/// <summary>
		/// Used for 64×64 source blocks; it has 16 rows.
		/// </summary>
		private static short[][] rectanglesSquare = {
			new short[]{11,10, 7,6 },
			new short[]{ 9,10, 5,6 },
			new short[]{ 3, 2, 7,6 },
			new short[]{ 1, 2, 5,6 },
			new short[]{11,12, 7,8 },
			new short[]{ 9,12, 5,8 },
			new short[]{ 3, 4, 7,8 },
			new short[]{ 1, 4, 5,8 },
			new short[]{11,10,15,14},
			new short[]{ 9,10,13,14},
			new short[]{ 3, 2,15,14},
			new short[]{ 1, 2,13,14},
			new short[]{11,12,15,16},
			new short[]{ 9,12,13,16},
			new short[]{ 3, 4,15,16},
			new short[]{ 1, 4,13,16}
		};

		/// <summary>
		/// Used for 64×32 source blocks; it has 4 rows.
		/// </summary>
		private static short[][] rectanglesDoubleWidth = {
			new short[]{ 3, 2,7,6},
			new short[]{ 1, 2,5,6},
			new short[]{ 3, 4,7,8},
			new short[]{ 1, 4,5,8}
		};

		/// <summary>
		/// Used for 64×96 source blocks, which span six quarter rows.
		/// </summary>
		private static short[][] rectanglesThreeTwo = {
			new short[]{19,18,15,14},
			new short[]{ 3,18,15,14},
			new short[]{19, 4,15,14},
			new short[]{ 3, 4,15,14},
			new short[]{19,18,15, 8},
			new short[]{ 3,18,15, 8},
			new short[]{19, 4,15, 8},
			new short[]{ 3, 4,15, 8},
			new short[]{19,18, 7,14},
			new short[]{ 3,18, 7,14},
			new short[]{19, 4, 7,14},
			new short[]{ 3, 4, 7,14},
			new short[]{19,18, 7, 8},
			new short[]{ 3,18, 7, 8},
			new short[]{19, 4, 7, 8},
			new short[]{ 3, 4, 7, 8},
			new short[]{17,18,13,14},
			new short[]{17, 4,13,14},
			new short[]{17,18,13, 8},
			new short[]{17, 4,13, 8},
			new short[]{11,10,15,14},
			new short[]{11,10,15, 8},
			new short[]{11,10, 7,14},
			new short[]{11,10, 7, 8},
			new short[]{19,20,15,16},
			new short[]{19,20, 7,16},
			new short[]{ 3,20,15,16},
			new short[]{ 3,20, 7,16},
			new short[]{19,18,23,22},
			new short[]{ 3,18,23,22},
			new short[]{19, 4,23,22},
			new short[]{ 3, 4,23,22},
			new short[]{17,20,13,16},
			new short[]{11,10,23,22},
			new short[]{ 9,10,13,14},
			new short[]{ 9,10,13, 8},
			new short[]{11,12,15,16},
			new short[]{11,12, 7,16},
			new short[]{19,20,23,24},
			new short[]{ 3,20,23,24},
			new short[]{17,18,21,22},
			new short[]{17, 4,21,22},
			new short[]{ 9,12,13,16},
			new short[]{ 9,10,21,22},
			new short[]{17,20,21,24},
			new short[]{11,12,23,24},
			new short[]{ 9,12,21,24}
		};

		/// <summary>
		/// Turns a map layer and the tile's flags into a draw z. Layer 0 gives 2, or 12 with bit 1
		/// set. Layer 1 gives 20, or 30 with bit 1. Higher layers give 40, or 160 with bit 16. Only
		/// 160 is above the 65 split, so only that value goes into the upper atlas.
		/// </summary>
		private int getLayer(int z, int tile_id) {


			int temp_flag = this.flags[tile_id];
			if (z == 0) {
				if ((temp_flag & 1) == 0)
					return 2;
				else
					return 12;
			} else if (z == 1) {
				if ((temp_flag & 1) == 1)
					return 30;
				else
					return 20;
			} else {
				if ((temp_flag & 16) == 16)
					return 160;
				else
					return 40;
			}
		}
		
		/// <summary>
		/// The source shape picks the quarter table: square, 2:1, or 2:3. Any other shape returns
		/// without creating a Tile or a cache entry. Four quarters are copied into a 32×32 target.
		/// When animated, three frames are placed side by side, each reading the source shifted by
		/// animatedOff × frame. The result is stored in the cell and cached under mapValue.
		/// </summary>
		private void drawAutotile(Texture2D tile, int dX, int dY, int layer, Rectangle source, int tilemapVariant, Point animatedOff, int drawShadow, int[] indexes, int mapValue) {
			
			int a = indexes[0];
			int b = indexes[1];
			int c = indexes[2];
			int srcSquareSize = 16;

			short[] chosenRectangle;
			
			if (source.Width == source.Height) {
				chosenRectangle = rectanglesSquare[tilemapVariant];
			} else if (source.Width == 2 * source.Height) {
				chosenRectangle = rectanglesDoubleWidth[tilemapVariant];
			} else if (source.Height / 3== source.Width / 2) {
				chosenRectangle = rectanglesThreeTwo[tilemapVariant];
			} else {
				return;
			}
			
			Rectangle destination = new Rectangle(dX, dY, tileSize/2, tileSize/2);
			Rectangle srcRect = new Rectangle(0, 0, srcSquareSize, srcSquareSize);

			RenderTarget2D subTile;
			int copies_count = 1;
			
			if(animatedOff != Point.Zero){
				copies_count = 3;
				subTile = new RenderTarget2D(Graphics.Device, tileSize*3, tileSize);
			} else {
				subTile = new RenderTarget2D(Graphics.Device, tileSize, tileSize);
			}
			
			
			Graphics.Device.SetRenderTarget(subTile);
			Graphics.Device.Clear(Color.Transparent);
			
			Graphics.SpriteBatch.Begin();
			
			for ( int ccopy = 0; ccopy < copies_count; ccopy++ ) {
				
				for (int i = 0; i < 4; i++) {
					// For example, quarter 19 with frame 1 and offset (64, 0) reads from (source.X
					// + 96, source.Y + 64).
					srcRect.X = (source.X + (animatedOff.X * ccopy) + ((chosenRectangle[i]-1) % 4) * srcSquareSize);
					srcRect.Y = (source.Y + (animatedOff.Y * ccopy) + ((chosenRectangle[i]-1) / 4) * srcSquareSize);

					destination.X = i % 2 * destination.Width + (tileSize * ccopy);
					destination.Y = i / 2 * destination.Height;

					Graphics.SpriteBatch.Draw(tile, destination, srcRect, Color.White, 0f, Vector2.Zero, SpriteEffects.None, layer/500f);
				}
			}
			
			Graphics.SpriteBatch.End();
			
			Graphics.Device.SetRenderTarget(null);
			
			source = new Rectangle(0, 0, 32, 32);
			tiles[a, b, c] = new Tile(subTile, dX, dY, layer, source, (animatedOff == Point.Zero) ? Point.Zero : new Point(32,0), drawShadow, true, fake_viewport);
			
			autoTileDic[mapValue] = tiles[a, b, c];
		}

		/// <summary>
		/// Composes A2 autotiles whose flag marks them as tables. Four-entry variants become a
		/// 32×32 tile. Six-entry variants become a 32×48 tile whose quarter rows are placed at y 0,
		/// 16 and 24. Immediate mode draws the quarters in order, so later ones paint over earlier
		/// ones where they overlap.
		/// </summary>
		public void drawAutotileTable(Texture2D tile, int dX, int dY, int layer, Rectangle source, int tilemapVariant, Point animatedOff, int drawShadow, int[] indexes, int mapValue) {

			int a = indexes[0];
			int b = indexes[1];
			int c = indexes[2];
			int srcSquareSize = 16;

			short[] chosenRectangle = rectanglesTable[tilemapVariant];
			
			Rectangle destination = new Rectangle(dX, dY, tileSize/2, tileSize/2);

			if (chosenRectangle.Length == 4) {
				
				Rectangle source2 = new Rectangle(0, 0, srcSquareSize, srcSquareSize);
				
				RenderTarget2D subTile = new RenderTarget2D(Graphics.Device, tileSize, tileSize);
				Graphics.Device.SetRenderTarget(subTile);
				Graphics.Device.Clear(Color.Transparent);
				Graphics.SpriteBatch.Begin();
				for (int i = 0; i < 4; i++) {
					source2.X = source.X + ((chosenRectangle[i]-1) % 4) * srcSquareSize;
					source2.Y = source.Y + ((chosenRectangle[i]-1) / 4) * srcSquareSize;

					destination.X = i % 2 * destination.Width;
					destination.Y = i / 2 * destination.Height;

					Graphics.SpriteBatch.Draw(tile, destination, source2, Color.White, 0f, Vector2.Zero, SpriteEffects.None, layer/500f);
				}
				Graphics.SpriteBatch.End();
				
				Graphics.Device.SetRenderTarget(null);
				source = new Rectangle(0, 0, 32, 32);
				tiles[a, b, c] = new Tile(subTile, dX, dY, layer, source, animatedOff, drawShadow, true, fake_viewport);
			} else {
				
				Rectangle source2 = new Rectangle(0, 0, srcSquareSize, srcSquareSize);
				
				RenderTarget2D subTile = new RenderTarget2D(Graphics.Device, tileSize, 3 * tileSize/2);
				Graphics.Device.SetRenderTarget(subTile);
				Graphics.Device.Clear(Color.Transparent);
				
				Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
				for (int i = 0; i < 6; i++) {
					source2.X = source.X + ((chosenRectangle[i]-1) % 4) * srcSquareSize;
					source2.Y = source.Y + ((chosenRectangle[i]-1) / 4) * srcSquareSize;

					destination.X = i % 2 * destination.Width;
					
					switch ( i / 2 ) {
						case 0:
							destination.Y = 0;
							break;
						case 1:
							destination.Y = destination.Height;
							break;
						case 2:
							destination.Y = (3*destination.Height) >> 1;
							break;
					}

					Graphics.SpriteBatch.Draw(tile, destination, source2, Color.White, 0f, Vector2.Zero, SpriteEffects.None, layer/500f + i / 6000f);
				}

				Graphics.SpriteBatch.End();
				
				Graphics.Device.SetRenderTarget(null);
				
				source = new Rectangle(0, 0, 32, 48);
				tiles[a, b, c] = new Tile(subTile, dX, dY, layer, source, animatedOff, drawShadow, true, fake_viewport);
				
			}
			
			autoTileDic[mapValue] = tiles[a, b, c];
		}
		
		/// <summary>
		/// Created by the first constructor and shared by every Tilemap as the viewport for
		/// per-cell Tiles.
		/// </summary>
		private static Viewport fake_viewport = null;
		
		/// <summary>
		/// Does nothing before the grid exists; otherwise clear makes the next update rebuild every
		/// tile and atlas.
		/// </summary>
		public void refresh() {
			if (MaxiTiles != null) {
				clear();
			}
		}
	}
}
