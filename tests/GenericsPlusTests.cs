/*
 * Tests for the RList, binary and Fiber helpers that run with no game, display or X server.
 * RListTests fix the Ruby-like list behaviour by worked values: negative and out-of-range indexes,
 * padding on write, shift, pop, uniq and rotation. BinaryTests write a value with
 * BinaryWriter.Write, rewind the same MemoryStream and read it back with BinaryReader.Read<T>,
 * comparing every field, null included. FiberTests drive a Fiber with resume and yield and check
 * that abort ends its thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GenericsPlus;
using Xunit;

namespace Tests
{
    public class RListTests
    {
        [Fact]
        public void Ruby_style_operations()
        {
            var list = new RList<int> { 1, 2, 3 };
            // A negative index counts from the end, so -1 is the last element.
            Assert.Equal(3, list[-1]);
            // Reading past the end gives the default, 0, and does not grow the list: the next
            // check still starts with three elements.
            Assert.Equal(0, list[7]);
            // Writing at 5 on a three-element list fills indexes 3 and 4 with defaults first.
            list[5] = 6;
            Assert.Equal(new[] { 1, 2, 3, 0, 0, 6 }, list.ToArray());
            Assert.Equal(1, list.shift());
            list.push(9);
            Assert.Equal(new[] { 2, 3, 0, 0, 6, 9 }, list.ToArray());
            // uniq keeps the first of each value in order: {2, 3, 0, 0, 6, 9} drops the second 0.
            Assert.Equal(new[] { 2, 3, 0, 6, 9 }, list.uniq.ToArray());
            // from_to includes both ends: 3 to 5 gives three values.
            Assert.Equal(new[] { 3, 4, 5 }, RList<int>.from_to(3, 5).ToArray());
            // The reversed list is {9, 6, 0, 0, 3, 2}, and From_To(0, 2) yields two elements, at
            // indexes 0 and 1.
            Assert.Equal(new[] { 9, 6 }, list.reverse.From_To(0, 2).ToArray());
        }

        [Fact]
        public void Empty_qm_is_true_only_when_empty()
        {
            Assert.True(new RList<int>().empty_qm());
            Assert.False(new RList<int> { 4 }.empty_qm());
        }

        [Fact]
        public void Pop_removes_the_last_element_not_an_equal_earlier_one()
        {
            var list = new RList<string> { "a", "b", "a" };
            Assert.Equal("a", list.pop());
            Assert.Equal(new[] { "a", "b" }, list.ToArray());
            // On an empty list, pop gives the default (null here) instead of throwing.
            Assert.Null(new RList<string>().pop());
        }

        [Fact]
        public void Compact_rotate_unshift_and_index_keep_every_element()
        {
            var list = new RList<string> { null, "a", null, "b" };
            list.Compact();
            // Compact moves the nulls to the end and keeps the count at four.
            Assert.Equal(new[] { "a", "b", null, null }, list.ToArray());
            Assert.Equal(1, list.index("b"));
            var ints = new RList<int> { 1, 2, 3 };
            // rotate(false) moves the last element to the front and returns it: {1, 2, 3} becomes
            // {3, 1, 2}.
            Assert.Equal(3, ints.rotate(false));
            Assert.Equal(new[] { 3, 1, 2 }, ints.ToArray());
            var empty = new RList<int>(0);
            empty.unshift(5);
            Assert.Equal(new[] { 5 }, empty.ToArray());
        }
    }

    public class BinaryTests
    {
        /// <summary>
        /// Holds one field of each kind the format writes, so one round trip covers them all.
        /// binary_read has to read in the same order binary_write writes, or every later value is
        /// misread.
        /// </summary>
        class Node : IBinarizable
        {
            public int id; public long big; public float f; public bool flag; public string name;
            public int[] ints; public RList<string> words; public Node child;
            public RDictionary<int, Node> map;
            public void binary_write(BinaryWriter bw)
            {
                bw.Write(id); bw.Write(big); bw.Write(f); bw.Write(flag); bw.Write(name);
                bw.Write(ints); bw.Write(words); bw.Write(child); bw.Write(map);
            }
            public void binary_read(BinaryReader br)
            {
                id = br.ReadInt32(); big = br.ReadInt64(); f = br.ReadSingle(); flag = br.ReadBoolean(); name = br.ReadString();
                // Arrays are read through a ref argument, while lists, nested objects and
                // dictionaries come back as return values.
                br.Read(ref ints); words = br.Read<RList<string>>(); child = br.Read<Node>(); map = br.Read<RDictionary<int, Node>>();
            }
        }

        static T RoundTrip<T>(T value) where T : IBinarizable
        {
            var ms = new MemoryStream();
            new BinaryWriter(ms).Write(value);
            // Rewinding is needed: after writing, the stream stands at its end and the reader
            // would find nothing.
            ms.Position = 0;
            return new BinaryReader(ms).Read<T>();
        }

        [Fact]
        public void Nested_objects_with_nulls_read_back_the_same()
        {
            // The leaf leaves child and map null, which the asserts below require to come back as
            // null, not as empty values.
            var leaf = new Node { id = 3, name = "leaf", ints = new int[0], words = new RList<string>() };
            var root = new Node
            {
                id = 1, big = 1L << 40, f = 2.5f, flag = true, name = "root", ints = new[] { 4, 5 },
                words = new RList<string> { "x", "y" }, child = leaf,
                map = new RDictionary<int, Node> { { 7, leaf }, { 8, null } },
            };
            var back = RoundTrip(root);
            Assert.Equal((1, 1L << 40, 2.5f, true, "root"), (back.id, back.big, back.f, back.flag, back.name));
            Assert.Equal(new[] { 4, 5 }, back.ints);
            Assert.Equal(new[] { "x", "y" }, back.words.ToArray());
            Assert.Equal("leaf", back.child.name);
            Assert.Null(back.child.child);
            Assert.Null(back.child.map);
            Assert.Equal("leaf", back.map[7].name);
            Assert.True(back.map.ContainsKey(8));
            Assert.Null(back.map[8]);
            // A null root also reads back as null.
            Assert.Null(RoundTrip<Node>(null));
        }

        [Fact]
        public void Lists_of_every_element_kind_read_back_the_same()
        {
            Assert.Equal(new long[] { 1, -2 }, RoundTrip(new RList<long> { 1, -2 }).ToArray());
            Assert.Equal(new[] { 0.5f }, RoundTrip(new RList<float> { 0.5f }).ToArray());
            Assert.Equal(new[] { true, false }, RoundTrip(new RList<bool> { true, false }).ToArray());
            var nested = RoundTrip(new RList<int[]> { new[] { 1 }, new[] { 2, 3 } });
            Assert.Equal(new[] { 2, 3 }, nested[1]);
            var dict = RoundTrip(new SDictionary<string, bool> { { "a", true } });
            Assert.True(dict["a"]);
        }

        [Fact]
        public void An_element_type_the_format_does_not_know_is_refused()
        {
            var bw = new BinaryWriter(new MemoryStream());
            // Assert.Throws wants exactly Exception, not a subclass, so the refusal has to throw
            // that type.
            Assert.Throws<Exception>(() => new RList<double> { 1.0 }.binary_write(bw));
        }
    }

    public class FiberTests
    {
        [Fact]
        public void Resume_and_yield_hand_control_back_and_forth()
        {
            var steps = new List<string>();
            var fiber = new Fiber(() => { steps.Add("a"); Fiber.yield(); steps.Add("b"); }, "test");
            // Building a fiber does not run its body; the first resume does.
            Assert.Empty(steps);
            fiber.resume();
            Assert.Equal(new[] { "a" }, steps);
            fiber.resume();
            Assert.Equal(new[] { "a", "b" }, steps);
            // Resuming a finished fiber, here from another thread, must return; the join times out
            // after 2 s if it blocks.
            var late = new Thread(fiber.resume) { IsBackground = true };
            late.Start();
            Assert.True(late.Join(2000), "a finished fiber's resume returns");
        }

        [Fact]
        public void Abort_ends_the_fiber_thread_at_its_next_yield()
        {
            int loops = 0;
            Thread thread = null;
            // The body records its thread, so the test can wait for that thread to end after the
            // abort.
            var fiber = new Fiber(() => { thread = Thread.CurrentThread; while (true) { loops++; Fiber.yield(); } }, "endless");
            fiber.resume();
            fiber.resume();
            fiber.abort();
            Assert.True(thread.Join(2000));
            // Two resumes give two loops; a third is allowed in case the body runs on once more
            // before it stops at its next yield.
            Assert.InRange(loops, 2, 3);
        }
    }
}
