namespace Melvavio.SlpVisitorDesigner
{
    /// <summary>
    /// Thumbnail of a column layout. RightPanel is the right column's content and RightCol its
    /// column; both columns are equally wide until the window narrows or hides the right one.
    /// </summary>
    public partial class LabelDesignPreview : System.Windows.Controls.UserControl
    {
        public LabelDesignPreview()
        {
            InitializeComponent();
        }
    }
}
