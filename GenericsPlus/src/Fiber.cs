using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Threading;

namespace GenericsPlus
{
    /// <summary>
    /// Runs an action on its own thread and hands control back and forth with one pair of events per
    /// thread. Only one side runs at a time.
    /// </summary>
    public class Fiber
    {
        /// <summary>
        /// The constructor blocks until the worker thread has registered its events, so resume()
        /// never sees null events.
        /// </summary>
        public Fiber(Action action, string name)
        {
            // A thread of its own: a pool thread held for the fiber's whole life starves the pool,
            // so each new fiber waited for the pool to grow.
            new Thread(start_task) { IsBackground = true, Name = name }.Start(action);
            // wait until we move to the new thread
            start_event.WaitOne();
        }

        /// <summary>
        /// Keyed by thread, and shared by fibers started from any thread. yield() and
        /// terminate() find their pair through Thread.CurrentThread.
        /// </summary>
        private static ConcurrentDictionary<Thread, AutoResetEvent> master_event_dic = new ConcurrentDictionary<Thread, AutoResetEvent>();
        private static ConcurrentDictionary<Thread, AutoResetEvent> slave_event_dic = new ConcurrentDictionary<Thread, AutoResetEvent>();
        private AutoResetEvent start_event = new AutoResetEvent(false);
        private Thread t;
        private AutoResetEvent master_event, slave_event;

        public void start_task(object action)
        {
            t = Thread.CurrentThread;

            if (!master_event_dic.ContainsKey(t))
            {
                master_event = new AutoResetEvent(false);
                master_event_dic[t] = master_event;
                slave_event = new AutoResetEvent(false);
                slave_event_dic[t] = slave_event;
            }
            else
            {
                master_event = master_event_dic[t];
                slave_event = slave_event_dic[t];
            }
            start_event.Set();
            // wait until the user code ask us to go to 
            // the yield() call
            try
            {
                slave_event_dic[Thread.CurrentThread].WaitOne();
                (action as Action)();
            }
            catch (ThreadInterruptedException) { } // abort() ends the fiber at its next wait
            // Signals the master one last time, so the resume() waiting on the final step returns.
            terminate();
        }
        private static void terminate()
        {
            // The thread ends here, so its pair leaves the dictionaries; then switch back to master
            var master = master_event_dic[Thread.CurrentThread];
            master_event_dic.TryRemove(Thread.CurrentThread, out _);
            slave_event_dic.TryRemove(Thread.CurrentThread, out _);
            master.Set();
        }
        /// <summary>
        /// Must be called from inside the fiber's action. It blocks that thread until the next
        /// resume().
        /// </summary>
        public static void yield()
        {
            // return control to master
            master_event_dic[Thread.CurrentThread].Set();
            // wait to be call again and resume from here
            slave_event_dic[Thread.CurrentThread].WaitOne();
        }
        /// <summary>
        /// Blocks the caller until the fiber yields or finishes. Once it has finished, it returns at once.
        /// </summary>
        public void resume()
        {
            if (!master_event_dic.ContainsKey(t)) return; // terminate() has removed the pair
            if (HasFlag(t.ThreadState, ThreadState.Unstarted))
                t.Start();
            else
                slave_event.Set();

            // wait for slave to execute work
            if (Microsoft.Xna.Framework.Threading.IsOnUIThread())
            {
                // On the UI thread the wait polls every 1 ms and pumps queued UI work, so a fiber
                // that waits on the UI thread can still make progress.
                while (!master_event.WaitOne(1))
                {
                    // this should only run if we run on the UI thread
                    Microsoft.Xna.Framework.Threading.Run();
                }
            }
            else
                master_event.WaitOne();
        }

        private static bool HasFlag(ThreadState flagged, ThreadState flag)
        {
            return (flagged & flag) != 0;
        }

        public ThreadState State
        {
            get { return t.ThreadState; }
        }
        /// <summary>
        /// Wakes the fiber, gives it 1 ms, then interrupts the thread if it is still alive, which
        /// ends its action at its next wait (yield).
        /// </summary>
        public void abort()
        {
            if (HasFlag(t.ThreadState, ThreadState.Unstarted))
                t.Start();
            else
                slave_event.Set();

            Thread.Sleep(1);
            if (t.IsAlive) t.Interrupt();
        }
    }
}
