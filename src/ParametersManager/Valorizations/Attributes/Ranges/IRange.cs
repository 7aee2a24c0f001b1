namespace ParametersManager.Valorizations.Attributes.Ranges
{
    using System.Collections.Generic;
    using ParametersManager.Descriptors.DataTypes;

    /// <summary>
    /// The allowed and forbidden values of an attribute; forbidden values win.
    /// </summary>
    public interface IRange : IValueRange
    {
        IList<IValueRange> AllowedValues { get; }

        IList<IValueRange> ForbiddenValues { get; }

        /// <summary>When false every value is in range.</summary>
        bool CheckRangeEnabled { get; set; }

        void UpdateRange(IDataType dataType, string newRange);
    }
}
