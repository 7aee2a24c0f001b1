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

        /// <summary>Each parameter holding attributes of another parameter: attribute id to the parameter that owns it.</summary>
        Dictionary<ParametersManager.Valorizations.Parameters.Parameter, Dictionary<string, ParametersManager.Valorizations.Parameters.Parameter>> GetLinkedParametersWithCustomAttribute();

        /// <summary>File name to version of the files of the model (see Model.Files).</summary>
        Dictionary<string, string> GetSupportedFileDetails();

        ParametersManager.Valorizations.Files.IFileContent GetIFileContent(string fileName, string version);

        byte[] GetFileContent(string fileName, string version, string confName = "");

        bool SetFileContent(string fileName, string version, byte[] fileData, string confName, string currentUsecase);

        KernelInterfaces.Techno.TypeOfDatasetChange ValidateFileContent(string fileName, string version, byte[] fileData, string confName);
    }
}
