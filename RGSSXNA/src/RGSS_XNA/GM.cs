/*
 * Provides Ruby-flavoured global helpers: truthiness and integer conversion of boxed values,
 * integer ranges, seeded random numbers, and slicing and substitution on strings by index or
 * regex. The _ip variants take the string by ref and write the changed text back to the caller's
 * variable, while returning the removed or matched part.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GenericsPlus;

namespace RGSS_XNA
{

    public static class GM
    {
        /// <summary>
        /// The fixed seed makes every run yield the same sequence, both for rand and for
        /// Extensions.sample.
        /// </summary>
        private static Random rangen = new Random(165165);
        /// <summary>
        /// null is false and any reference type is true. A boxed int or float is true when
        /// non-zero, and other value types such as bool or double give false.
        /// </summary>
        public static bool to_bool(object o)
        {
            if (o == null)
                return false;
            var type = o.GetType();
            if (type.IsClass)
                return o != null;
            else if (type.IsValueType)
            {
                if (o is int)
                    return (int)o != 0;
                else if (o is float)
                    return (float)o != 0;
            }
            return false;
        }
        /// <summary>
        /// Uses the same type rules as to_bool: an int comes back as is, a float is truncated (2.9f
        /// gives 2), and other value types give 0.
        /// </summary>
        public static int to_int(object o)
        {
            if (o == null)
                return 0;
            var type = o.GetType();
            if (type.IsClass)
                return o == null ? 0 : 1;
            else if (type.IsValueType)
            {
                if (o is int)
                    return (int)o;
                else if (o is float)
                    return (int)(float)o;
            }
            return 0;
        }
        /// <summary>
        /// End is exclusive: From_To(2, 5) gives 2, 3, 4, and equal bounds give an empty list.
        /// </summary>
        public static RList<int> From_To(int start, int end)
        {
            if (end < start)
                throw new Exception("End must be bigger than start in fromto :-D");
            RList<int> result = new RList<int>(end - start);
            for (int i = start; i < end; i++)
                result.Add(i);
            return result;
        }
        public static float rand()
        {
            return (float)rangen.NextDouble();
        }
        public static int rand(int maxvalue)
        {
            return rangen.Next(maxvalue);
        }        
        /// <summary>
        /// End is exclusive: the chars from start up to end are removed from text and returned.
        /// For start 2, end 5 it returns and removes 3 chars from index 2.
        /// </summary>
        public static string slice_ip(ref string text, int start, int end)
        {
            string result = text.Substring(start, end - start);
            text = text.Remove(start, end - start);
            return result;
        }
        /// <summary>
        /// Removes only the first match. It returns null when there is no match or the match is
        /// empty.
        /// </summary>
        public static string slice_ip(ref string text, string pattern)
        {
            Regex rx = new Regex(pattern);
            var m = rx.Match(text);
            if (m.Value.Length > 0)
            {
                string result = rx.Replace(text, "",1);
                text = result;
                return m.Value;
            }
            return null;
        }

        /// <summary>
        /// end is passed to Substring as a length, so slice("abcdef", 2, 3) returns "cde".
        /// </summary>
        public static string slice(string text, int start, int end)
        {
            return text.Substring(start, end);
        }
        public static string slice(string text, string pattern)
        {
            Regex rx = new Regex(pattern);
            var m = rx.Match(text);
            if (m.Value.Length > 0)
                return m.Value;
            return null;
        }        
        public static void gsub_ip(ref string text, string pattern, string new_value)
        {
            Regex rx = new Regex(pattern);
            text = rx.Replace(text, new_value);
        }

        /// <summary>
        /// Each match is replaced by func applied to the first run of digits inside it; a match
        /// "x12y" calls func(12). A match with no digits makes int.Parse throw FormatException.
        /// </summary>
        public static void gsub_ip(ref string text, string pattern, Func<int, string> func)
        {
            Regex rx = new Regex(pattern);
            var int_finder = new Regex(@"(\d+)");
            text = rx.Replace(text, (match) => 
            {
                return func(int.Parse(int_finder.Match(match.Value).Value));
            });
        }

        internal static string sprintf(string text, params object[] arguments)
        {
            return string.Format(text, arguments);
        }

        internal static RList<string> split(string p1, string p2)
        {
            return new RList<string>(Regex.Split(p1, p2));
        }
    }
}
