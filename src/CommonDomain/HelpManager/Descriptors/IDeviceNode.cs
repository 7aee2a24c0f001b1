/*
 * Contract of a help menu node: an id, child nodes keyed by id, and localized help entries keyed
 * by language code.
 */
using System.Collections.Generic;

namespace CommonDomain.HelpManager.Descriptors
{
    public interface IDeviceNode
    {
        string ID
        {
            get;
            set;
        }

        Dictionary<string, IDeviceNode> SubDeviceNodeList
        {
            get;
            set;
        }

        Dictionary<string, ILocalizedInfo> LanguageCollection
        {
            get;
            set;
        }

    }
}
