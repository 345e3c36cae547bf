/*
 * Holds one animation frame as a cell count and a Table of cell data, written and read in that
 * order; the default Table is 0 by 0 until read.
 */
using GenericsPlus;
using RGSS_XNA;
using System.IO;

namespace RPG
{
  public class Frame : IBinarizable
  {
    public int cell_max;                            // Pattern number
    public Table cell_data = new Table(0, 0);       // Cell data
    public Frame() { }
    public Frame(BinaryReader br) { binary_read(br); }
    public void binary_read(BinaryReader br)
    {
      cell_max = br.ReadInt32();
      br.Read(ref cell_data);
    }
    public void binary_write(BinaryWriter bw)
    {
      bw.Write(cell_max);
      bw.Write(cell_data);
    }
  }
}
