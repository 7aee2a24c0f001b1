using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using ParametersManager.Valorizations.Attributes;

namespace CommonFmkBusinessLib.ExtPSGridGrouping.Model
{
    /// <summary>
    /// One cell of a grid row on the business side: its column, the cell the panel shows, and the
    /// parameter attribute the cell edits. While subscribed, a change of that attribute's value is
    /// handed to the grid's presenter, which shows it in the cell.
    /// </summary>
    public class CellElement
    {
        private readonly IAttribute editAttribute;
        private IAttributeValueChangedHandler editAttributeValueChanged;

        /// <param name="editAttributeValueChanged">Called with this cell when the edited attribute's value changes; null: the cell follows no attribute.</param>
        public CellElement(string colId, string rowId, CellElementInfo cellInfo, IAttribute editAttribute, System.Action<CellElement> editAttributeValueChanged)
        {
            ColId = colId;
            RowId = rowId;
            CellInfo = cellInfo;
            this.editAttribute = editAttribute;
            if (editAttribute != null && editAttributeValueChanged != null)
            {
                this.editAttributeValueChanged = (sender, attribute) => editAttributeValueChanged(this);
                editAttribute.ValueChanged += this.editAttributeValueChanged;
            }
        }

        public string ColId { get; }

        /// <summary>The row (the parameter path) the cell belongs to.</summary>
        public string RowId { get; }

        /// <summary>The cell as the panel shows it.</summary>
        public CellElementInfo CellInfo { get; }

        /// <summary>The attribute the cell edits; null for a cell that only shows.</summary>
        public IAttribute EditAttribute => editAttribute;

        /// <summary>The cell stops following its attribute's value changes (another handler shows them).</summary>
        public void RemoveEditAttributeValueChnageSubscription()
        {
            if (editAttribute != null && editAttributeValueChanged != null)
                editAttribute.ValueChanged -= editAttributeValueChanged;
            editAttributeValueChanged = null;
        }
    }
}
