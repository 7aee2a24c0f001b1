namespace ParametersManager.Valorizations.Model
{
    using System.Collections.Generic;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Groups;

    /// <summary>
    /// A loaded model: its configurations and its groups.
    /// </summary>
    public interface IModel : IElement
    {
        IConfiguration GetConfiguration(string configurationId);

        IList<IConfiguration> GetConfigurations();

        /// <summary>A group of the model, searched through the sub-groups too; null if unknown.</summary>
        IGroup GetGroup(string groupId);

        IList<IGroup> GetGroups();
    }
}
