/*
 * Supplies the column name that each print-document variable maps to, but only when the element
 * being printed lies under the data sources group path; any other element or variable yields null.
 */
namespace CommonDtmServices.Print
{
  using System;
  using RENLAVO.SysDev.Architecture;
  using RENLAVO.SysDev.Device;

  /// <summary>
  /// Get list of data source parameters to be sent to Coding machine.
  /// </summary>
  public class CommonDtmGetParameterTableToPrint : GetParameterTableToPrint
  {
    /// <summary>
    /// Gets The IPath of the group containing list of data sources.
    /// </summary>
    protected virtual string ParameterListDatasourcesGroupName => "MDL#DeviceParameters|GRP#MainGfxMenu";

    public CommonDtmGetParameterTableToPrint(DeviceBrick serviceOwner)
      : base(serviceOwner)
    {
    }

    /// <summary>
    /// Gets the fdt document variable mapping.
    /// </summary>
    protected override string GetFdtDocumentVariableMapping(eFdtDocVariable fdtDocVariable)
    {
      // Stays null for elements outside the group, for variables with no case below, and when any
      // exception is swallowed.
      string fdtDocVariableMapping = null;
      try
      {
        // Prefix match, so "MDL#DeviceParameters|GRP#MainGfxMenu|PRM#X" qualifies; a null element
        // or path throws and ends as null.
        if (m_elementToPrint.Path.StartsWith(ParameterListDatasourcesGroupName))
        {
          switch (fdtDocVariable)
          {
            case eFdtDocVariable.ParameterAbsoluteAddress:
              fdtDocVariableMapping = "Code";
              break;
            case eFdtDocVariable.ParameterName:
              fdtDocVariableMapping = "LongLabel";
              break;
            case eFdtDocVariable.ParameterCurrentValue:
              fdtDocVariableMapping = "CurrentValue";
              break;
            case eFdtDocVariable.ParameterMinimumLimitValueString:
              fdtDocVariableMapping = "MinValue";
              break;
            case eFdtDocVariable.ParameterMaximumLimitValueString:
              fdtDocVariableMapping = "MaxValue";
              break;
            // ParameterFactoryValue is read from the "Modified" column.
            case eFdtDocVariable.ParameterFactoryValue:
              fdtDocVariableMapping = "Modified";
              break;
            default:
              break;
          }
        }
      }
      catch (Exception)
      {
      }
      return fdtDocVariableMapping;
    }
  }
}
