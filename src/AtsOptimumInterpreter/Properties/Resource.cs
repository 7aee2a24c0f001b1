namespace AtsOptimumInterpreter.Properties
{
    /// <summary>
    /// The interpreter's texts: both interpreters drive the same wrapper library and report its
    /// failures with the same strings, which the AtsBasic interpreter's resources hold.
    /// </summary>
    internal class Resource : AtsBasicInterpreter.Properties.Resource
    {
    }
}
