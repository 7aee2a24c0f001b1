namespace ParametersManager.Valorizations
{
    using ArchitectureLayer.Architecture;
    using ParametersManager.Architecture;
    using ParametersManager.Valorizations.Attributes;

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

        /// <summary>
        /// The attribute at a global path, "domain#module#parameter model brick|MDL#..|ATB#..": the
        /// brick named before the first '|' answers the rest; null when either is unknown.
        /// </summary>
        public static IAttribute GetAttribute(string globalPath, IKernel kernel)
        {
            int separator = globalPath?.IndexOf(Element.PathSeparator) ?? -1;
            if (separator < 0 || kernel == null)
            {
                return null;
            }
            return kernel.ElementsProvider.GetElement<ParametersManagerBrick>(_GetFirstNode(globalPath))?.GetElement(_RemoveFirstNode(globalPath)) as IAttribute;
        }
    }
}
