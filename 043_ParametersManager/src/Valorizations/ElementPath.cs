namespace ParametersManager.Valorizations
{
    /// <summary>Splits element paths ("KIND#id|KIND#id|...") at their first node.</summary>
    public static class ElementPath
    {
        /// <summary>The first node of the path: "Sub1" for "Sub1|PRM#X".</summary>
        public static string _GetFirstNode(string path)
        {
            int separator = path.IndexOf(Element.PathSeparator);
            return separator < 0 ? path : path.Substring(0, separator);
        }

        /// <summary>The path without its first node: "PRM#X" for "Sub1|PRM#X"; empty for a one-node path.</summary>
        public static string _RemoveFirstNode(string path)
        {
            int separator = path.IndexOf(Element.PathSeparator);
            return separator < 0 ? string.Empty : path.Substring(separator + 1);
        }
    }
}
