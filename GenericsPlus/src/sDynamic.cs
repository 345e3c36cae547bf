/*
 * Holds one value of any type and converts implicitly to and from string, int, float, bool and
 * string[]. Conversions out cast the stored object directly, so they succeed only when it holds
 * exactly that type; the string conversion alone falls back to ToString.
 */
using System;

namespace GenericsPlus
{
    public class sDynamic : IEquatable<string>, IEquatable<int>, IEquatable<float>,
        IEquatable<string[]>, IEquatable<bool>
    {
        private object b;

        public sDynamic(object p)
        {
            b = p;
        }

        public static implicit operator sDynamic(string d) { return new sDynamic(d); }
        public static implicit operator string(sDynamic d)
        {
            if (d.b is string) return (string)d.b;
            return d.b.ToString();
        }

        public static implicit operator sDynamic(int d) { return new sDynamic(d); }
        /// <summary>
        /// Unboxing needs the exact type: a stored float converted to int throws
        /// InvalidCastException rather than rounding.
        /// </summary>
        public static implicit operator int(sDynamic d) { return (int)d.b; }

        public static implicit operator sDynamic(float d) { return new sDynamic(d); }
        public static implicit operator float(sDynamic d) { return (float)d.b; }

        public static implicit operator sDynamic(bool d) { return new sDynamic(d); }
        public static implicit operator bool(sDynamic d) { return (bool)d.b; }

        public static implicit operator sDynamic(string[] d) { return new sDynamic(d); }
        public static implicit operator string[](sDynamic d) { return (string[])d.b; }

        public bool is_int
        {
            get
            {
                return b is int;
            }
        }

        public bool Equals(string other)
        {
            return b is string && ((string)b) == other;
        }


        public bool Equals(int other)
        {
            // Each Equals is false when the stored type differs, so an sDynamic holding 3f does
            // not equal the int 3.
            return b is int && ((int)b) == other;
        }


        public bool Equals(float other)
        {
            return b is float && ((float)b) == other;
        }

        public bool Equals(string[] other)
        {
            // Compares array references, not contents: two separate arrays with the same strings
            // are unequal.
            return this.b is string[] && ((string[])this.b) == other;
        }


        public bool Equals(bool other)
        {
            return b is bool && ((bool)b) == other;
        }
    }
}
