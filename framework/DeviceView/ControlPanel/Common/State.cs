using System;
using System.Globalization;
using ParametersManager.Valorizations.Attributes;

namespace DeviceView.ControlPanel.Common
{
    /// <summary>
    /// A state a control panel zone follows: one attribute of the Environment model. Once the zone
    /// registers it with the command panel manager, stateChanged is raised on each change.
    /// </summary>
    public class State
    {
        public State(IAttribute attribute)
        {
            Attribute = attribute;
        }

        public IAttribute Attribute { get; }

        /// <summary>A field, so that the zones can test it for null.</summary>
        public ZoneStateValueChangedHandler stateChanged;

        /// <summary>The attribute's value as invariant text, e.g. bool.TrueString for a set boolean.</summary>
        public string value => Convert.ToString(Attribute.AsObject(), CultureInfo.InvariantCulture);

        public override string ToString()
        {
            return value;
        }
    }
}
