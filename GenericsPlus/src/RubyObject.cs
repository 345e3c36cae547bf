/*
 * Base class offering a shallow copy through MemberwiseClone and a deep copy through a
 * BinaryFormatter round trip, plus empty binary_write and binary_read hooks that subclasses
 * override.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace GenericsPlus
{
    [System.Serializable]
    public class RubyObject : IBinarizable
    {
        public virtual RubyObject clone()
        {
            return (RubyObject)this.MemberwiseClone();
        }

#pragma warning disable SYSLIB0011 // BinaryFormatter: kept as written, nothing calls it
        /// <summary>
        /// Every object reachable from this one must be serializable, or Serialize throws.
        /// </summary>
        public virtual RubyObject deep_clone()
        {
            using (MemoryStream memstream = new MemoryStream())
            {
                BinaryFormatter b = new BinaryFormatter();
                b.Serialize(memstream, this);
                // Rewind the stream to beginning
                memstream.Position = 0;
                RubyObject c = (RubyObject)b.Deserialize(memstream);
                return c;
            }
        }

        public virtual void binary_write(BinaryWriter bw) { }
        public virtual void binary_read(BinaryReader br) { }
    }
}
