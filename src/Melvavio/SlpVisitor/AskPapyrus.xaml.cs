/*
 * Modal info window: it shows the version text, replaces its resource strings with texts in the
 * configured language, and opens a web page in the default handler from its button.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace Melvavio.SlpVisitor

{
    public partial class AskPapyrus : Window
    {
        public AskPapyrus(IConfigInterface Conf)
        {
            InitializeComponent();
            VersionText.Content = ConfigClass.GetAppVersionText();

            Conf.localizeResources(this.Resources);

        }
        private void btnMelvavioWeb_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://vendor.example/rdir/slpvisitor");
        }

    }
}
