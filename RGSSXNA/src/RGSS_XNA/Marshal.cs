/*
 * Writes a GameHeader or GameContents to a stream and reads one back. It wraps the stream in a
 * BinaryWriter or BinaryReader and leaves the field layout to each object's own binary_write and
 * binary_read.
 */
using System.IO;
using RGSS_XNA;
using GenericsPlus;

using StringReader = System.IO.StringReader;
using MemoryStream = System.IO.MemoryStream;

namespace RGSS_XNA
{
    internal class Marshal
    {
        internal static void dump(GameHeader gameHeader, Stream file)
        {
            var bw = new BinaryWriter(file);
            bw.Write(gameHeader);
        }

        internal static void dump(GameContents gameContents, Stream file)
        {
            var bw = new BinaryWriter(file);
            bw.Write(gameContents);
        }

        internal static GameHeader load_header(FileStream file)
        {
            var br = new BinaryReader(file);
            GameHeader gameHeader = new GameHeader();
            // Fills a freshly constructed header in place through its binary_read, and returns
            // that instance.
            br.Read(ref gameHeader);
            return gameHeader;
        }

        internal static GameContents load_contents(Stream file)
        {
            var br = new BinaryReader(file);
            GameContents gameContents = new GameContents();
            br.Read(ref gameContents);
            return gameContents;
        }
    }
}
