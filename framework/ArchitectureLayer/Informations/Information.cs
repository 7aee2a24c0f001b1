using System;
using ArchitectureLayer.Architecture;

namespace ArchitectureLayer.Informations
{
    /// <summary>
    /// A value an element provides to the others under an id (the owner's full id, "#", the
    /// information id); its listeners hear of each new value.
    /// </summary>
    public class Information
    {
        public Information(string informationId, IArchitectureElement informationOwner, InformationVisibility informationVisibility)
            : this(informationId, informationOwner.FullId + "#" + informationId, informationVisibility, null)
        {
        }

        public Information(string informationId, string fullInformationId, InformationVisibility informationVisibility, string informationValue)
        {
            Id = informationId;
            FullId = fullInformationId;
            Visibility = informationVisibility;
            Value = informationValue;
        }

        public string Id { get; }

        public string FullId { get; }

        public InformationVisibility Visibility { get; }

        public string Value { get; private set; }

        /// <summary>Raised with the information and its new value.</summary>
        public event Action<Information, string> InformationChanged;

        protected void NotifyInformationChanged(string newValue)
        {
            Value = newValue;
            InformationChanged?.Invoke(this, newValue);
        }
    }
}
