/*
 * Extension helpers on RList: compact strips nulls in place and returns that same list, dup builds
 * a new list of shallow clones of each RubyObject item, and merge concatenates the strings with no
 * separator.
 */
using System;
using System.Linq;

namespace GenericsPlus
{
    public static class RListExtensions
    {
        public static RList<T1> compact<T1>(this RList<T1> list)
        {
            list.RemoveAll(t => t == null);
            return list;
        }

        public static RList<T1> dup<T1>(this RList<T1> list)
            where T1 : RubyObject
        {
            RList<T1> res = new RList<T1>(list.Count);
            foreach (T1 t in list)
            {
                res.Add((T1)t.clone());
            }
            return res;
        }

        public static string merge(this RList<string> list)
        {
            string res = "";
            foreach (string s in list)
            {
                res += s;
            }
            return res;
        }
    }
}
