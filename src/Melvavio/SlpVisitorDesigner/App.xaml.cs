namespace Melvavio.SlpVisitorDesigner
{
    /// <summary>
    /// usual WPF App class; the designer starts with its main window
    /// </summary>
    public partial class App : System.Windows.Application
    {
    }
}
