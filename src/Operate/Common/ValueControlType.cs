/*
 * Kind of value control a setting parameter uses in the view.
 */
using System;

namespace Operate.Common
{
    [Serializable]
    public enum ValueControlType
    {
        Unassigned,
        Combobox,
        NumericUpDown
    }
}
