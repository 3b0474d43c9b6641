namespace Melvavio.SlpVisitorDesigner
{
    /// <summary>
    /// Column layouts of a label: one column, two equal columns, or two thirds and one third. The
    /// values index the window's checkmark images, so the order is fixed.
    /// </summary>
    public enum LayoutStyles
    {
        single,
        half,
        twothirds,
    }
}
