namespace ScopeCommon
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Holds nested tree info for each parameter
    /// </summary>
    [Serializable]
    public class ParameterTreeInfo
    {
        #region Fields

        /// <summary>
        /// The child parameters.
        /// </summary>
        private IList<ParameterTreeInfo> childParameters;

        #endregion

        // Default constructor
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterTreeInfo"/> class.
        /// </summary>
        public ParameterTreeInfo()
        {
        }

        // Tree constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterTreeInfo"/> class.
        /// </summary>
        /// <param name="id">
        /// Id
        /// </param>
        /// <param name="label">
        /// Label
        /// </param>
        public ParameterTreeInfo(string id, string label)
        {
            this.Id = id;
            this.Label = label;
        }

        // Parameter(leaf) constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterTreeInfo"/> class.
        /// </summary>
        /// <param name="id">
        /// Id
        /// </param>
        /// <param name="label">
        /// Label
        /// </param>
        /// <param name="deviceName">
        /// Device Name
        /// </param>
        public ParameterTreeInfo(string id, string label, string deviceName)
        {
            this.Id = id;
            this.Label = label;
            this.DeviceName = deviceName;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the child parameters.
        /// </summary>
        public IList<ParameterTreeInfo> ChildParameters
        {
            get
            {
                // Stays null until the first AddChild, so readers must treat null as a node with
                // no children, that is, a leaf.
                return this.childParameters;
            }
        }

        /// <summary>
        ///   Gets or sets the device Name.
        /// It's used only when the node is a leaf.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        ///   Gets or sets the id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///   Gets or sets the label.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        ///   Gets or sets the tag.
        /// </summary>
        public object Tag { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// The add child.
        /// </summary>
        /// <param name="info">
        /// The data chunk.
        /// </param>
        public void AddChild(ParameterTreeInfo info)
        {
            // The list is created lazily, so leaf nodes carry no empty list.
            if (this.childParameters == null)
            {
                this.childParameters = new List<ParameterTreeInfo>();
            }

            // Duplicates and null entries are not rejected, so the same node can be added twice.
            this.childParameters.Add(info);
        }

        /// <summary>
        /// Remove a child.
        /// </summary>
        /// <param name="info">
        /// The data chunk.
        /// </param>
        public void RemoveChild(ParameterTreeInfo info)
        {
            if (this.childParameters != null)
            {
                // Only the first matching occurrence is removed, found by the element's Equals;
                // this class does not override Equals, so matching is by reference.
                if (this.childParameters.Contains(info))
                {
                    this.childParameters.Remove(info);
                }
            }
        }

        #endregion
    }
}
