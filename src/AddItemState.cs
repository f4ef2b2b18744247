/*
 * Tracks a stack count, starting at zero, and its maximum, starting at one.
 */
using System.Collections.Generic;

namespace soldavex.ValheimMods
{
    class AddItemState
    {
        internal AddItemState()
        {
            Stack = 0;
            MaxStack = 1;
        }


        public int Stack { get; set; }

        public int MaxStack { get; set; }
    }
}
