using ParametersManager.Valorizations.Attributes;

namespace ParametersManager.Valorizations.Files
{
    /// <summary>
    /// One entry of a file's content: the attribute whose value is stored at this place of the file.
    /// </summary>
    public class FileContentElement
    {
        private readonly IAttribute attribute;

        public FileContentElement(IAttribute attribute)
        {
            this.attribute = attribute;
        }

        public IAttribute GetAttribute()
        {
            return attribute;
        }
    }
}
