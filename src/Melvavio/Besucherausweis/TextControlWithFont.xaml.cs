using System;

using System.Windows.Controls;

namespace Melvavio.Besucherausweis
{
    /// <summary>
    /// The TextControlWithFont is a textbox that shows its font settings and hands its font to a FontControl when it gets focus.
    /// </summary>
    public partial class TextControlWithFont : System.Windows.Controls.UserControl
    {
        private MelvavioFont papyfont;

        public MelvavioFont Papyfont
        {
            get { return papyfont; }
            set {
                papyfont = value;
                // The box shows only the name, size and bold flag, e.g. "Arial 12 False".
                textbox.Text = String.Format("{0} {1} {2}", papyfont.Name, papyfont.Size, papyfont.Bold);
            }
        }

        FontControl fontcontrol; // the textbox must update a font control if it gets focus

        public FontControl Fontcontrol
        {
            get { return fontcontrol; }
            set { fontcontrol = value; }
        }

        public TextControlWithFont()
        {
            InitializeComponent();

            // The default here is Arial 12 regular, which differs from FontControl's default of
            // Arial 11 bold.
            papyfont = new MelvavioFont();
            papyfont.Bold = false;
            papyfont.Italic = false;
            papyfont.Underline = false;
            papyfont.Size = 12;
            papyfont.Name = "Arial";
        }

        private void TextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (fontcontrol != null)
            {
                // The control registers itself first, so edits in the FontControl are written back
                // here. SetFont then shares this font object.
                fontcontrol.textbox = this;
                fontcontrol.SetFont(papyfont);
            }
        }
    }
}
