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
    }
}
