/*
 * Table stores integers in one flat array, with x varying fastest, then y, then z, and serialises
 * them. An element's index is i + j*sizex + k*sizex*sizey, so with sizex 4 and sizey 3, (1,2,1)
 * maps to 1+8+12 = 21. The two- and three-index accessors return -1 for an index at or past its
 * size and ignore writes there. The single-index accessor goes straight to the array.
 */
using System.IO;
using GenericsPlus;
namespace RGSS_XNA {
    public class Table : GenericsPlus.IBinarizable {
				public int sizex = 0;
				public int sizey = 0;
				public int sizez = 0;
				public int[] data = new int[0];
				public Table () { }
				/// <summary>
				/// Only the array is sized here, and sizex, sizey and sizez stay 0.
				/// </summary>
				public Table (int size)
				{
						data = new int[size];
				}
				public Table (int sizex, int sizey)
				{
						data = new int[sizex * sizey];
						this.sizex = sizex;
						this.sizey = sizey;
				}
				public int getValue (int i, int j, int k)
				{
						if (i < sizex && j < sizey && k < sizez)
								return data [i + j * sizex + k * (sizey * sizex)];
						return -1;
				}
				public int this [int i, int j, int k]
				{
						get
						{
								if (i < sizex && j < sizey && k < sizez)
										return data [i + j * sizex + k * (sizey * sizex)];
								return -1;
						}
						set
						{
								if (i < sizex && j < sizey && k < sizez)
										data [i + j * sizex + k * (sizey * sizex)] = value;
						}
				}
				public int this [int index]
				{
						get
						{
								return this.data [index];
						}
						set
						{
								this.data [index] = value;
						}
				}
				public int this [int i, int j]
				{
						get
						{
								if (i < sizex && j < sizey)
										return data [i + j * sizex];
								return -1;
						}
						set
						{
								if (i < sizex && j < sizey)
										data [i + j * sizex] = value;
						}
				}

				/// <summary>
				/// The three sizes are written before the data, in the same order binary_read reads
				/// them back.
				/// </summary>
				public void binary_write (BinaryWriter bw)
				{
						bw.Write (sizex);
						bw.Write (sizey);
						bw.Write (sizez);
						bw.Write (data);
				}

				public Table (BinaryReader br)
				{
						binary_read (br);
				}

				public void binary_read (BinaryReader br)
				{
						sizex = br.ReadInt32 ();
						sizey = br.ReadInt32 ();
						sizez = br.ReadInt32 ();
						br.Read (ref data);
				}
		}
}
