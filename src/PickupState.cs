/*
 * Holds a pickup flag, true by default, and an optional item, null by default.
 */
namespace soldavex.ValheimMods
{
    class PickupState
    {

        internal PickupState()
        {
            State = true;
            Item = null;
        }

        public bool State { get; set; }

        public ItemDrop.ItemData Item { get; set; }
    }
}
