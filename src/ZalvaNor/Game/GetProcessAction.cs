/*
 * Describes one step of a process list: its action, whether to advance at once, and an optional
 * timed advance.
 */
using System;

namespace ZalvaNor.Game
{
    public class GetProcessAction
    {
        public bool immediatelyMoveNext;
        public float waitingToMoveNext = -1;
        public Action action;
    }
}
