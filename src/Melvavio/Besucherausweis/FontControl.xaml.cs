using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Melvavio.Besucherausweis
{
    /// <summary>
    /// Handlers get the font object that FontControl edits and the text control it is bound to,
    /// which may be null.
    /// </summary>
    public delegate void FontChangedEventHandler(object sender, FontChangedEventArgs e);

    /// <summary>
    /// Interaction logic for FontControl.xaml
    /// </summary>
    public partial class FontControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// An event that clients can use to be notified whenever the
        /// font changes.
        /// </summary>
        public event FontChangedEventHandler FontChanged;

        // Invoke the FontChanged event; called whenever the font changes
        protected virtual void OnFontChanged(FontChangedEventArgs e)
        {
            // An event with no subscribers is null, so raising it unguarded would throw.
            if (FontChanged != null)
                FontChanged(this, e);
        }

        private MelvavioFont papyfont;
        public static List<FontFamily> SysFonts { get; set; }

        /// <summary>
        /// When this is set, every font edit is also written into this text control, which then
        /// gets the focus back.
        /// </summary>
        public TextControlWithFont textbox; // wenn wir fokussieren, soll die Schrift der Textbox geändert werden
        string ID;
        bool updatingControl; // UpdateControl is showing papyfont, so selection changes are not edits
        public FontControl()
        {
            InitializeComponent();
            label.Visibility = System.Windows.Visibility.Collapsed;

            // This font, Arial 11 bold, applies until SetFont replaces it.
            papyfont = new MelvavioFont();
            papyfont.Name = "Arial";
            papyfont.Bold = true;
            papyfont.Italic = false;
            papyfont.Underline = false;
            papyfont.Size = 11;
        }

        /// <summary>
        /// sets the metadata ID of the field
        /// </summary>
        /// <param name="id">FIRST_NAME etc.</param>
        public void SetID(string id)
        {
            ID = id;
            string s = ID;
            // Font IDs carry a trailing "FONT", e.g. "NAMEFONT" becomes "NAME" and then the
            // caption "Name". IDs not listed below are shown after stripping, as they stand. id
            // must not be null, because EndsWith throws on null.
            if (s.EndsWith("FONT"))
                s = s.Substring(0, s.Length - 4);

            switch (s)
            {
                case "NAME":
                    s = "Name";
                    break;
                case "COMPANY":
                    s = "Firma";
                    break;
                case "LABEL":
                    s = "Bezeichner";
                    break;
                case "DEFAULT":
                    s = "Text";
                    break;
            }

            label.Content = s;

            // An empty ID hides the caption.
            if (ID.Length > 0)
                label.Visibility = System.Windows.Visibility.Visible;
            else
                label.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// gets the metadata ID of the control
        /// </summary>
        /// <returns>FIRST_NAME etc.</returns>
        public string GetID()
        {
            return ID;
        }

        /// <summary>
        /// The reference is stored, not copied, so later edits in UpdateValues change the caller's
        /// object too.
        /// </summary>
        public void SetFont(MelvavioFont _papyfont)
        {
            papyfont = _papyfont;
            UpdateControl();
        }

        public MelvavioFont GetFont()
        {
            return papyfont;
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unsubscribing and the Items check both make the setup below run once, even if the
            // control is loaded again.
            this.Loaded -= UserControl_Loaded;

            if (cbSize.Items.Count == 0)
            {
                // einmalige Initialisierung
                this.DataContext = this;
                // The sizes offered are 5 to 19 in steps of 1, then 20, 22, 24, 26, 28 and 30.
                for (int i = 5; i < 20; i++)
                    cbSize.Items.Add(i);
                for (int i = 20; i < 31; i += 2)
                    cbSize.Items.Add(i);

                // This runs before the handlers are attached, so the first selection does not
                // raise FontChanged.
                UpdateControl();

                cbFonts.SelectionChanged += cbFonts_SelectionChanged;
                cbSize.SelectionChanged += cbFonts_SelectionChanged;
            }
        }

        private void UpdateValues()
        {
            if (updatingControl)
                return;
            papyfont.Bold = (bool)btnBold.IsChecked;
            papyfont.Italic = (bool)btnItalic.IsChecked;
            papyfont.Underline = (bool)btnUnderline.IsChecked;
            // A name or size that the lists do not hold selects nothing and stays as it is.
            if (cbFonts.SelectedValue != null)
                papyfont.Name = cbFonts.SelectedValue.ToString();
            if (cbSize.SelectedValue != null)
                papyfont.Size = int.Parse(cbSize.SelectedValue.ToString());

            // The event fires before the bound text control is updated.
            OnFontChanged(new FontChangedEventArgs(papyfont, this.textbox));

            if (textbox != null)
            {
                // The text control now shares the same font object as this control.
                textbox.Papyfont = papyfont;
                textbox.textbox.Focus();
            }
        }

        public void UpdateControl()
        {
            btnBold.IsChecked = papyfont.Bold;
            btnItalic.IsChecked = papyfont.Italic;
            btnUnderline.IsChecked = papyfont.Underline;
            // A name that matches no system family leaves family null and clears the font
            // selection. The selection changes made here only show papyfont, so UpdateValues
            // leaves the font alone and raises no FontChanged.
            updatingControl = true;
            FontFamily family = SysFonts.Find(delegate(FontFamily ff) { return ff.ToString() == papyfont.Name; });
            cbFonts.SelectedItem = family;
            // Only sizes in the list above can match, so a size such as 21 selects no item.
            cbSize.SelectedItem = papyfont.Size;
            updatingControl = false;
        }

        private void cbFonts_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateValues();
        }

        private void FontButtonChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateValues();
        }

        /// <summary>
        /// SysFonts is static and is rebuilt, sorted by name, by every instance. UpdateControl
        /// needs it set before it runs.
        /// </summary>
        private void cbFonts_Initialized(object sender, EventArgs e)
        {
            // List fonts
            var query = from f in Fonts.SystemFontFamilies
                        orderby f.ToString()
                        select f;

            SysFonts = query.ToList();
            cbFonts.ItemsSource = SysFonts;
        }

        private void cbSize_Initialized(object sender, EventArgs e)
        {
        }

        private void cbSize_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
    }
}
