/*
 * Contract for types that save and load themselves as binary.
 */
using System.IO;

namespace GenericsPlus
{
    public interface IBinarizable
    {
        void binary_write(BinaryWriter bw);
        void binary_read(BinaryReader br);
    }
}
