using System.Collections.Generic;

namespace ParametersManager.Valorizations.Files
{
    /// <summary>
    /// A file of the parameter model as the encoders see it: its name and the ordered elements
    /// whose attributes hold the values the file stores.
    /// </summary>
    public interface IFileContent
    {
        string GetName();

        IList<FileContentElement> GetContent();
    }
}
