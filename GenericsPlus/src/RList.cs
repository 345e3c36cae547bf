/*
 * A List<T> subclass with Ruby-style helpers: negative indexing from the end, growth on writes
 * past the end, stack and queue operations, and copying transforms that return new RLists. The
 * indexer, Insert, RemoveAll, FindIndex and Count hide the List<T> members of the same name, so
 * the extended behaviour applies only through an RList reference; through List<T> or an interface
 * the base members run. It also reads and writes its items through IBinarizable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace GenericsPlus
{
    public class RList<T>
        : List<T>, ICollection<T>, IBinarizable
    {
        public bool @fixed = false;
        private int p1;
        private bool p2;

        public RList() : base()
        {
        }

        public RList(IEnumerable<T> collection) : base(collection)
        {
        }

        public RList(int count) : base(count)
        {
        }

        public RList(int p1, bool p2)
        {
            this.p1 = p1;
            this.p2 = p2;
        }

        public bool empty { get { return Count == 0; } }

        /// <summary>
        /// Reads accept -Count to -1 as positions from the end (-1 is the last item), and any other
        /// out-of-range read returns default(T) instead of throwing. Writes past the end pad with
        /// default(T) and then append: with Count 2, setting [4] adds defaults at 2 and 3, puts the
        /// value at 4 and leaves Count 5. A negative write index goes straight to List&lt;T&gt; and
        /// throws.
        /// </summary>
        public T this[int i]
        {
            get
            {
                if (i < Count)
                    if (i >= 0)
                        return base[i];
                    else if (i >= -Count)
                        return base[Count + i];

                return default(T);
            }
            set
            {
                while (i > Count) base.Add(default(T));
                if (i == Count) base.Add(value);
                else base[i] = value;
            }
        }

        /// <summary>
        /// Filters a copy, leaving this list unchanged; the copy uses the RList RemoveAll below.
        /// </summary>
        public RList<T> RemoveAll_Ch(Predicate<T> predicate)
        {
            RList<T> list = new RList<T>(this);
            list.RemoveAll(predicate);
            return list;
        }
        public void Insert(int index, T item)
        {
            // An index exactly one past Count appends instead of throwing; every other index,
            // Count included, goes to List<T>.Insert.
            if (index - 1 == Count)
                base.Add(item);
            else
                base.Insert(index, item);
        }

        /// <summary>
        /// Moves one end item to the other end and returns it: with [1,2,3], true gives [2,3,1] and
        /// returns 1, false gives [3,1,2] and returns 3. On an empty list the read yields
        /// default(T) but RemoveAt then throws.
        /// </summary>
        public T rotate(bool front_to_back)
        {
            T tmp = front_to_back ? this[0] : this[-1];
            this.RemoveAt(front_to_back ? 0 : Count - 1);
            if (front_to_back) this.Add(tmp); else this.Insert(0, tmp);
            return tmp;
        }

        /// <summary>
        /// Removes matches in place and returns nothing, unlike the List&lt;T&gt; method it hides.
        /// </summary>
        public void RemoveAll(Predicate<T> predicate)
        {
            for (int i = 0; i < base.Count; i++)
            {
                if (predicate(this[i]))
                {
                    this.RemoveAt(i);
                    // Step back so the item that shifted into slot i is tested too; otherwise the
                    // second of two adjacent matches would be skipped.
                    i--;
                }
            }
        }

        public RList<TOut> ConvertAll<TOut>(Func<T, TOut> converter)
        {
            // Capacity is set to the source size up front, since exactly one output item is made
            // per input.
            RList<TOut> output = new RList<TOut>(this.Count);
            for (int i = 0; i < base.Count; i++)
            {
                output.Add(converter(this[i]));
            }
            return output;
        }

        /// <summary>
        /// Returns the first item with the largest key; later equal keys do not replace it because
        /// the test is strict. An empty list leaves max_i at -1, and this[-1] on an empty list
        /// returns default(T).
        /// </summary>
        public T Max_by(Func<T, long> action)
        {
            int max_i = -1;
            long max = long.MinValue;
            for (int i = 0; i < this.Count; i++)
            {
                long v = action(this[i]);
                if (v > max) { max_i = i; max = v; }
            }
            return this[max_i];
        }

        /// <summary>
        /// Same scan as Max_by with the smallest int key: ties keep the first item and an empty
        /// list returns default(T).
        /// </summary>
        public T Min_by(Func<T, int> action)
        {
            int min_i = -1;
            int min = int.MaxValue;
            for (int i = 0; i < this.Count; i++)
            {
                int v = action(this[i]);
                if (v < min) { min_i = i; min = v; }
            }
            return this[min_i];
        }

        /// <summary>
        /// Keeps every item of this list, duplicates included, then appends items of other not
        /// already present by Equals. Example: [1,1,2] with [2,3,3] gives [1,1,2,3].
        /// </summary>
        public RList<T> Union(RList<T> other)
        {
            RList<T> list = new RList<T>(this);
            foreach (T item in other)
                if (!list.Contains(item))
                    list.Add(item);
            return list;
        }

        public void Each_with_index(Action<T,int> action)
        {
            // The bound is re-read on each pass, so items the action appends are visited too;
            // each_with_index below uses foreach instead, where changing the list makes the
            // List<T> enumerator throw.
            for (int i = 0; i < this.Count(); i++)
                action(this[i], i);
        }

        /// <summary>
        /// Stops at the first item for which action returns true; that item has already been passed
        /// to action.
        /// </summary>
        public void EachWithIndexBreak(Func<T, int, bool> action)
        {
            int i = 0;
            foreach (T t in this)
            {
                if (action(t, i)) break;
                i++;
            }
        }

        public void each_with_index(Action<T, int> action)
        {
            int i = 0;
            foreach (T t in this)
            {
                action(t, i);
                i++;
            }
        }

        public void Each_index(Action<int> action)
        {
            for (int i = 0; i < this.Count(); i++)
                action(i);
        }

        public bool Any(Func<T, bool> function)
        {
            foreach (T t in this)
                if (function(t)) return true;
            return false;
        }

        public int FindIndex(T item)
        {
            // The static object.Equals handles null on either side, so a null item can be found.
            for (int i = 0; i < this.Count; i++) if (Equals(this[i], item)) return i;
            return -1;
        }

        public int FindIndex(Predicate<T> test)
        {
            for (int i = 0; i < this.Count; i++) if (test(this[i])) return i;
            return -1;
        }

        public RList<T> From_To(int startindex, int count)
        {
            // count becomes an exclusive end index capped at Count: with 4 items, From_To(2, 5)
            // gives end 4 and returns items 2 and 3.
            count = Math.Min(startindex + count, this.Count);
            RList<T> res = new RList<T>();
            for (int i = startindex; i < count; i++)
                res.Add(this[i]);
            return res;
        }

        public static RList<int> from_to(int first_int, int last_int)
        {
            // Both ends are inclusive: from_to(3, 5) gives [3,4,5]. When last_int is first_int - 1
            // the result is empty; a lower last_int makes the capacity negative and the
            // constructor throws.
            RList<int> res = new RList<int>(last_int - first_int + 1);
            for (int i = first_int; i <= last_int; i++) res.Add(i);
            return res;
        }

        /// <summary>
        /// Once Count reaches Capacity, the last element is dropped before the insert, so the list
        /// does not grow past its current capacity. An empty list has nothing to drop.
        /// </summary>
        public void unshift(T data)
        {
            // Example: capacity 4 holding [a,b,c,d], unshift(x) leaves [x,a,b,c].
            if (Count > 0 && this.Capacity == Count)
                this.RemoveAt(Count - 1);
            this.Insert(0, data);
        }

        public RList<T> push(T data)
        {
            // Null is not added, and for value types the check always passes; returning this lets
            // calls chain.
            if (data != null) { this.Add(data); return this; }
            else return this;
        }

        public RList<T> push(RList<T> data)
        {
            // A null list is ignored; otherwise all its items are appended.
            if (data != null) { this.AddRange(data); return this; }
            return this;
        }

        public RList<T> uniq
        {
            get
            {
                RList<T> res = new RList<T>();
                // Keeps the first occurrence of each value in original order; the Contains call
                // makes this quadratic in the list size.
                foreach (T t in this) if (!res.Contains(t)) res.Add(t);
                return res;
            }
        }

        public RList<T> reverse
        {
            get
            {
                RList<T> res = new RList<T>(this.Count);
                for (int i = Count - 1; i >= 0; i--) res.Add(this[i]);
                return res;
            }
        }

        public RList<T> Concat(RList<T> b)
        {
            // Each Concat overload starts from a new list, so this list is never changed; the new
            // list holds the same element references.
            RList<T> res = new RList<T>(this);
            res.AddRange(b);
            return res;
        }

        public RList<T> Concat(T b)
        {
            RList<T> res = new RList<T>(this);
            res.Add(b);
            return res;
        }
        
        public RList<T> Concat()
        {
            return new RList<T>(this);
        }

        public T shift()
        {
            // An empty list returns default(T), which for reference types cannot be told apart
            // from a stored null.
            if (Count > 0)
            {
                T r = this[0];
                this.Remove(r);
                return r;
            }
            return default(T);
        }

        /// <summary>
        /// Moves each non-null item forward into the earliest null slot, keeping order and length,
        /// so nulls end up at the back: [null,a,null,b] becomes [a,b,null,null]. Unlike the compact
        /// extension, nothing is removed, and for non-nullable value types the null tests never
        /// pass.
        /// </summary>
        public void Compact()
        {
            if (this.Count > 0)
            {
                for (int i = 0; i < this.Count - 1; i++)
                {
                    if (this[i] == null)
                        for (int u = i + 1; u < this.Count; u++)
                        {
                            if (this[u] != null)
                            {
                                this[i] = this[u];
                                this[u] = default(T);
                                break;
                            }
                        }
                }
            }
        }

        public RList<T1> Collect<T1>(Func<T, T1> function)
        {
            RList<T1> res = new RList<T1>();
            foreach (T t in this)
            {
                res.Add(function(t));
            }
            return res;
        }

        /// <summary>
        /// Keeps, in order, the items for which function returns true, in a new list.
        /// </summary>
        public RList<T> Select(Func<T, bool> function)
        {
            RList<T> res = new RList<T>();
            foreach (T t in this)
            {
                if (function(t)) res.Add(t);
            }
            return res;
        }

        /// <summary>
        /// Float version of Max_by: ties and the empty list behave the same, and a NaN key never
        /// compares greater, so it is never chosen.
        /// </summary>
        public T Max_by(Func<T, float> action)
        {
            int max_i = -1;
            float max = float.MinValue;
            for (int i = 0; i < this.Count; i++)
            {
                float v = action(this[i]);
                if (v > max) { max_i = i; max = v; }
            }
            return this[max_i];
        }

        /// <summary>
        /// Removes and returns the last item; an empty list returns default(T).
        /// </summary>
        public T pop()
        {
            if (Count > 0)
            {
                var b = this[Count - 1];
                RemoveAt(Count - 1);
                return b;
            }
            return default(T);
        }

        public override string ToString()
        {
            // Gives the type name, not the items.
            return base.ToString();
        }

        public void binary_write(BinaryWriter bw)
        {
            // ToArray hands WriteValueArray a snapshot of the current items.
            bw.WriteValueArray<T>(this.ToArray());
        }


        public void binary_read(BinaryReader br)
        {
            // Clearing first means the list ends holding only what was read; it takes whatever
            // array ReadValueArray leaves in t.
            this.Clear();
            T[] t = new T[0];
            br.ReadValueArray(ref t);
            this.AddRange(t);
        }

        public bool include_qm(T p) { return Contains(p); }

        public bool empty_qm()
        {
            return Count == 0;
        }

        public int size { get { return Count; } }

        public int index(T p) { return FindIndex(p); }

        public void delete(T element) { Remove(element); }

        public void Remove(IEnumerable<T> elements)
        {
            // Removes one match per element passed, so a value listed twice removes two matches.
            foreach (T element in elements) Remove(element);
        }

        public RList<T> clone()
        {
            return new RList<T>(this);
        }

        public new int Count
        {
            get
            {
                return base.Count;
            }
            // Setting only shrinks: with Count 5, setting 2 removes the items at 2, 3 and 4. A
            // value at or above Count is ignored, and a negative value makes RemoveRange throw.
            set { if (value < Count) { base.RemoveRange(value, Count - value); if (Count != value) throw new Exception("la funzione non è implementata correttamente"); } }
        }
    }
}
