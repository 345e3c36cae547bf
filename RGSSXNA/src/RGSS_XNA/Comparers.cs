/*
 * Sorts state IDs so that a state with higher priority in Globals.data_states comes first, and
 * equal priorities fall back to ascending ID.
 */
using System;

namespace RGSS_XNA
{
    internal static class Comparers
    {
        internal static int stateComparer(int a, int b)
        {
            var astate = Globals.data_states[a]; var bstate = Globals.data_states[b];
            if (astate.priority != bstate.priority) return bstate.priority.CompareTo(astate.priority);
            return a.CompareTo(b);
        }
    }
}
