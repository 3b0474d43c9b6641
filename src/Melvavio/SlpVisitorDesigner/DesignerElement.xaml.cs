using System;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using Melvavio.SlpVisitor;

namespace Melvavio.SlpVisitorDesigner
{
    /// <summary>
    /// One field of the badge in the design tab: a text, a list or a date, each with a label.
    /// </summary>
    public partial class DesignerElement : UserControl
    {
        private const int KindList = 1;
        private const int KindDate = 2;

        public DesignerElement(IConfigInterface conf)
        {
            InitializeComponent();
            conf.localizeResources(this.Resources);
            // attached after the first selection, so the entries box exists when it runs
            cbKind.SelectionChanged += cbKind_SelectionChanged;
        }

        private void cbKind_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            tbItems.Visibility = cbKind.SelectedIndex == KindList ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The window removes the command's original source, which is this element.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            MyCommands.DeleteDesignerElement.Execute(null, this);
        }

        /// <summary>
        /// The field's XML in the form XmlTemplate parses; a list is preceded by its itemlist,
        /// which has the field's id.
        /// </summary>
        public string GetXml(string id)
        {
            string attributes = string.Format(
                "id=\"{0}\" labeltext=\"{1}\" font=\"DEFAULT\" labelfont=\"LABELFONT\" fixed=\"false\"",
                id, SecurityElement.Escape(tbLabel.Text));

            switch (cbKind.SelectedIndex)
            {
                case KindList:
                    string items = "";
                    foreach (string item in tbItems.Text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        items += "<item>" + SecurityElement.Escape(item) + "</item>";
                    }
                    return string.Format("<itemlist id=\"{0}\">{1}</itemlist><listwithlabel {2} list=\"{0}\"></listwithlabel>",
                        id, items, attributes);
                case KindDate:
                    return "<datewithlabel " + attributes + "></datewithlabel>";
                default:
                    return "<textwithlabel " + attributes + "></textwithlabel>";
            }
        }
    }
}
