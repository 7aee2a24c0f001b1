namespace Operate.HMIControls
{
    /// <summary>The label of the operate screens' controls.</summary>
    public class Label : System.Windows.Forms.Label
    {
    }
}
