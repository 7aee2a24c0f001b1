namespace ScopeCommon
{
    using System;

    /// <summary>
    /// Holds the state of functions
    /// </summary>
    [Serializable]
    public struct FunctionState
    {
        /// <summary>
        /// The function id.
        /// </summary>
        public readonly string FuntionId;

        /// <summary>
        /// The function name.
        /// </summary>
        public readonly string FuntionName;

        /// <summary>
        /// The state.
        /// </summary>
        public readonly string State;

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionState"/> struct.
        /// </summary>
        /// <param name="id">
        /// Id
        /// </param>
        /// <param name="name">
        /// Name
        /// </param>
        /// <param name="state">
        /// State
        /// </param>
        public FunctionState(string id, string name, string state)
        {
            // The fields are readonly, so a state can only be replaced as a whole, never changed
            // in place.
            this.FuntionId = id;
            this.FuntionName = name;
            this.State = state;
        }
    }
}
