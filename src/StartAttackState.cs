/*
 * Holds two settable flags; a new instance starts with State true and UseState false.
 */
namespace soldavex.ValheimMods
{
    internal class StartAttackState
    {
        internal StartAttackState()
        {
            State = true;
            UseState = false;
        }
        public bool State { get; set; }
        public bool UseState { get; set; }
    }
}
