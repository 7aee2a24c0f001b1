// Stand-in for the visual style enumerations of Syncfusion.Windows.Forms (a paid control library
// that cannot be had): the style names the grids pick.
namespace Syncfusion.Windows.Forms
{
    /// <summary>The look of a grid.</summary>
    public enum GridVisualStyles
    {
        Office2007Blue
    }

    /// <summary>The colour scheme of an Office 2007 look; Custom takes the colours given.</summary>
    public enum Office2007ColorScheme
    {
        Custom
    }
}
