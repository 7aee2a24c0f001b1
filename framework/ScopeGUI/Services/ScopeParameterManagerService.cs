using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;

namespace ScopeGUI.Services
{
    /// <summary>Reads the values of the device's attributes the way the scope panels show them.</summary>
    public class ScopeParameterManagerService
    {
        /// <summary>The displayed values an enumerated attribute may take; none for other attributes.</summary>
        public IList<string> GetPossibleValues(IAttribute attribute)
        {
            IEnumAttribute enumAttribute = attribute as IEnumAttribute;
            return enumAttribute == null ? new List<string>() : enumAttribute.GetPossibleDisplayedValues().ToList();
        }

        public string GetDisplayModeValue(IAttribute attribute)
        {
            return attribute?.AsDisplayedValue();
        }
    }
}
