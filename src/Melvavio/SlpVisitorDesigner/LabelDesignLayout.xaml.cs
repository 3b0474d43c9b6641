using System.Linq;
using System.Windows.Controls;

namespace Melvavio.SlpVisitorDesigner
{
    /// <summary>
    /// The design surface: LeftPanel and RightPanel hold the DesignerElements of the label's two
    /// columns, and RightCol is the right column, which the window narrows or hides.
    /// </summary>
    public partial class LabelDesignLayout : UserControl
    {
        public LabelDesignLayout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The layout XML that takes the TEMPLATE element's place: an hbox with a vbox for each
        /// column; a right width of "0" leaves the right column out. The fields are numbered from
        /// "003" on, after the header's "001" and "002", so that each field's "&lt;label&gt;"
        /// entry sorts right after it in DocClass.VariableFields.
        /// </summary>
        public string GetXml(string leftWidth, string rightWidth)
        {
            int id = 3;
            string xml = "<hbox width=\"0\" childwidthauto=\"false\">";
            xml += GetColumnXml(LeftPanel, leftWidth, ref id);
            if (rightWidth != "0")
            {
                xml += GetColumnXml(RightPanel, rightWidth, ref id);
            }
            return xml + "</hbox>";
        }

        private static string GetColumnXml(Panel panel, string width, ref int id)
        {
            string xml = string.Format("<vbox width=\"{0}\" height=\"0\" childheightauto=\"true\">", width);
            foreach (DesignerElement element in panel.Children.OfType<DesignerElement>())
            {
                xml += element.GetXml((id++).ToString("000"));
            }
            return xml + "</vbox>";
        }
    }
}
