namespace CommonFmkBusinessLib.ExtPSGridGrouping.Model.Style
{
    /// <summary>
    /// Gets the full absolute path of a bitmap from its relative path.
    /// </summary>
    /// <param name="bitmapRelativePath">The bitmap relative path.</param>
    /// <returns>The full path.</returns>
    public delegate string KernelGetFullAbsoluteBitmapsPath(string bitmapRelativePath);
}
