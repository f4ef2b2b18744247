namespace soldavex.ValheimMods
{
    /// <summary>
    /// Returns result, when useState = true
    /// </summary>
    class StateResult
    {
        /// <summary>
        /// Defaults to not overriding, with a result of true.
        /// </summary>
        internal StateResult()
        {
            Result = true;
            UseState = false;
        }


        public bool Result { get; set; }

        public bool UseState { get; set; }

        /// <summary>
        /// The item's own secondary attack, put back after the game has started the built one.
        /// </summary>
        public Attack SecondaryAttack { get; set; }
    }
}
