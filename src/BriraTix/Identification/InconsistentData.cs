/*
 * Serializable record of three strings: a code, description and value.
 */
using System;

namespace BriraTix.Identification
{
    [Serializable]
    public class InconsistentData
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public string Value { get; set; }
    }
}
