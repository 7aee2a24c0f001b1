/*
 * Holds a user's block diagrams as a list of BlockDiagram objects.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace K2Dtm.Common.ParameterLayout.HvacModel
{
    public class HvacUserConfiguration
    {
      
        public List<BlockDiagram> BlockDiagrams { get; set; }
    }

      
}
