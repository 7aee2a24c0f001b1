using System.Collections.Generic;

namespace CommonDtmShared.Common
{
    /// <summary>
    /// A node of the parameter tree that the configure-parameters dialog shows (112's fault
    /// parameter service): a group with its parameters as child nodes, or one parameter.
    /// </summary>
    public class ConfigureParams
    {
        /// <summary>The text the node shows: the group name, or the parameter's mnemonic and label.</summary>
        public string Node { get; set; }

        /// <summary>The parameter's id; none for a group.</summary>
        public string ParamId { get; set; }

        /// <summary>True for a group node, whose parameters are its child nodes.</summary>
        public bool IsParentNode { get; set; }

        /// <summary>The parameters of a group node.</summary>
        public List<ConfigureParams> ChileNodes { get; set; }
    }
}
