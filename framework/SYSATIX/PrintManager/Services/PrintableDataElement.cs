using System.Collections.Generic;

namespace SYSATIX.PrintManager.Services
{
    /// <summary>
    /// One item that can be printed, in the tree of a printable data set: the user selects the
    /// items to print; every change of the selection is announced.
    /// </summary>
    public class PrintableDataElement
    {
        public delegate void SelectedStateChangedHandler(PrintableDataElement changedElement, bool isSelected);

        /// <summary>Raised when IsSelected changes.</summary>
        public event SelectedStateChangedHandler selectedStateChangedEvent;

        private bool isSelected;

        public PrintableDataElement(string id, string title, PrintableDataSet owner)
        {
            Id = id;
            Title = title;
            Owner = owner;
        }

        public string Id { get; }

        public string Title { get; }

        /// <summary>The set the element belongs to.</summary>
        public PrintableDataSet Owner { get; }

        public bool IsEnabled { get; set; } = true;

        public IList<PrintableDataElement> Childs { get; } = new List<PrintableDataElement>();

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                    return;
                isSelected = value;
                selectedStateChangedEvent?.Invoke(this, value);
            }
        }
    }
}
