/*
 * Extension helpers for sequences: sorting into a new RList, null-tolerant iteration, a left fold,
 * int and float extremes, joining strings, and item-by-item comparison of two RLists. All take any
 * IEnumerable except CompareByItems, which takes RLists and reads them through the RList indexer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GenericsPlus
{
    public static class IEnumerable_Extensions
    {
        /// <summary>
        /// Copies the sequence into a new RList and sorts that copy by the element type's own
        /// comparison, so the source sequence is not reordered.
        /// </summary>
        public static RList<T1> SortOut<T1>(this IEnumerable<T1> a) where T1 : IComparable<T1>
        {
            RList<T1> l = new RList<T1>(a);
            l.Sort();
            return l;
        }

        public static void each<T1>(this IEnumerable<T1> a, Action<T1> action)
        {
            // A null sequence is skipped without error, so callers need no null check.
            if (a != null) foreach (T1 t in a) action(t);
        }

        /// <summary>
        /// Left fold: startingValue is passed through function once per element, in order, and an
        /// empty sequence returns startingValue unchanged. Example: {1,2,3} with 0 and
        /// (o,t)=&gt;o+t gives 6.
        /// </summary>
        public static T2 Inject<T1, T2>(this IEnumerable<T1> a, T2 startingValue,
            Func<T2, T1, T2> function)
        {
            T2 o = startingValue;
            foreach (var t in a)
            {
                o = function(o, t);
            }
            return o;
        }

        public static int max(this IEnumerable<int> a)
        {
            // An empty sequence gives 0 rather than int.MinValue; the Count() call may enumerate
            // the sequence once before the loop enumerates it again, and min below does the same.
            if (a.Count() == 0) return 0;
            int max = int.MinValue;
            foreach (int m in a) if (m > max) max = m;
            return max;
        }

        public static int min(this IEnumerable<int> a)
        {
            if (a.Count() == 0) return 0;
            int min = int.MaxValue;
            foreach (int m in a) if (m < min) min = m;
            return min;
        }

        public static float max(this IEnumerable<float> a)
        {
            // No empty check here: an empty sequence returns float.MinValue, and min below returns
            // float.MaxValue. A NaN element never compares greater or smaller, so it is never
            // picked.
            float max = float.MinValue;
            foreach (float m in a)
            {
                float f = (float)m;
                if (f > max) max = f;
            }
            return max;
        }

        public static float min(this IEnumerable<float> a)
        {
            float min = float.MaxValue;
            foreach (float m in a)
            {
                float f = (float)m;
                if (f < min) min = (float)f;
            }
            return min;
        }

        public static string join(this IEnumerable<string> s) { return join(s, ","); }
        public static string join(this IEnumerable<string> s, string separator)
        {
            // Null entries are dropped before joining, so they leave no empty slot: {"a", null,
            // "b"} gives "a,b" with the default separator.
            return string.Join(separator, (from p in s where p != null select p).ToArray());
        }

        public static bool CompareByItems<T1>(this RList<T1> thisList, RList<T1> other_list)
            where T1 : class
        {
            // T1 is constrained to class, so != below compares references, not values; lists
            // holding equal but distinct objects compare false.
            if (other_list.Count != thisList.Count) return false;
            for (int i = 0; i < thisList.Count; i++)
                if (thisList[i] != other_list[i]) return false;
            return true;
        }
    }
}
