using System;
using System.Collections.Generic;


namespace RENLAVO.FM
{
    // Constants values
    internal static class ConstantValues
    {
        // Xml nodes list first index
        public const int _XmlNodesListFirstIndex = 0;

        // List first index
        public const int _ListFirstIndex = 0;

        // Array first index
        public const int _ArrayFirstIndex = 0;

        // String first index
        public const int _StringFirstIndex = 0;

        // XPath element separator
        public const string _XPathElementSeparator = "/";

        // Space
        public const string _Space = " ";

        //Functions configuration index
        public const int _FUNCTIONS_CONFIGURATION_INDEX = 0;
    }
}
