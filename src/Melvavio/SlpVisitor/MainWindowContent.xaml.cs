/*
 * Hosts the label editor: printer, template and density choice, one input control per variable
 * field of the loaded template, a font list, a live preview and printing. SetConf must run first:
 * it sets Conf, creates the printer API, fills the printer and template lists and can load the
 * first template. OpenTemplate parses a template into a DocClass, rebuilds the font list and input
 * grid from it, then calls UpdateLabel, which lays out, draws and shows the preview. Field edits,
 * list selections and font changes all end in UpdateLabel, and isDataUpdateComplete stops drawing
 * while a template is being rebuilt.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;

using Melvavio.Besucherausweis;
using Melvavio.Printer;
using Melvavio.Slp;

namespace Melvavio.SlpVisitor
{
    #region Befehle
    /// <summary>
    /// Routed commands for the info box context menu, bound in the MainWindowContent constructor,
    /// and for adding and deleting the designer's elements, bound in the designer's window.
    /// </summary>
    public class MyCommands
    {
        public static readonly RoutedUICommand CopyInfoText = new RoutedUICommand(
            "CopyInfoText", "CopyInfoText", typeof(MyCommands));
        public static readonly RoutedUICommand OpenDataFolder = new RoutedUICommand(
            "OpenDataFolder", "OpenDataFolder", typeof(MyCommands));
        public static readonly RoutedUICommand AddDesignerElement = new RoutedUICommand(
            "AddDesignerElement", "AddDesignerElement", typeof(MyCommands));
        public static readonly RoutedUICommand DeleteDesignerElement = new RoutedUICommand(
            "DeleteDesignerElement", "DeleteDesignerElement", typeof(MyCommands));
    }
    #endregion

    /// <summary>
    /// Interaction logic for MainWindowContent.xaml
    /// </summary>
    public partial class MainWindowContent : System.Windows.Controls.UserControl, ISettings
    {
        private DocClass doc;
        /// <summary>
        /// Created in SetConf; every printer call and the preview drawing go through this instance.
        /// </summary>
        private IPrinterInterface slpapi;
        private XmlTemplate xmlTemplate;
        private XmlDocument xmlDoc;
        /// <summary>
        /// False while OpenTemplate rebuilds the controls, so UpdateLabel returns without drawing
        /// until every field control is in place.
        /// </summary>
        private bool isDataUpdateComplete;

        public void DebugMB(string s)
        {
            System.Windows.MessageBox.Show(s);
        }

        public static String GetAssemblyVersion()
        {
            return Utilities.MelvavioUtils.GetAssemblyVersion();
        }

        #region Konstruktor
        public MainWindowContent()
        {
            // The routed event is registered by the first control only; a name can be registered
            // once per owner type.
            if (melvavioFontChangeEvent == null)
                melvavioFontChangeEvent = EventManager.RegisterRoutedEvent(
                    "melvavioFontChange", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MainWindowContent));

            InitializeComponent();

            foreach (DensityItem item in MelvavioSlpPrint.GetDensityItemCollection())
            {
                cbDensity.Items.Add(item);
            }
            // Selects the entry at index 6, the seventh item in the order the density collection
            // returns them.
            cbDensity.SelectedIndex = 6;

            {
                // Bound on this control, so the command runs when it is raised from this control
                // or any element inside it.
                CommandBinding binding = new CommandBinding(MyCommands.CopyInfoText);
                binding.Executed += new ExecutedRoutedEventHandler(cmdCopyInfoText_Executed);
                this.CommandBindings.Add(binding);
            }

            {
                CommandBinding binding = new CommandBinding(MyCommands.OpenDataFolder);
                binding.Executed += new ExecutedRoutedEventHandler(cmdOpenDataFolder_Executed);
                this.CommandBindings.Add(binding);
            }
        }
        #endregion

        private void cmdCopyInfoText_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Clipboard.SetText(InfoText.Text);
        }

        private void cmdOpenDataFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Hands the templates folder to the system's default handler for folders.
            System.Diagnostics.Process.Start(Conf.getTemplatesPath());
        }

        #region Event für Papyfontchange definieren

        /// <summary>
        /// Static and shared by all instances; the constructor registers it once, on the first
        /// instance, and later instances reuse it.
        /// </summary>
        public static RoutedEvent melvavioFontChangeEvent;
        /// <summary>
        /// Bubbling routed event raised after a font change; ancestors can handle it with
        /// AddHandler.
        /// </summary>
        public event RoutedEventHandler melvavioFontChange
        {
            add { this.AddHandler(melvavioFontChangeEvent, value); }
            remove { this.RemoveHandler(melvavioFontChangeEvent, value); }
        }

        #endregion

        #region Initialisierung

        /// <summary>
        /// Null until SetConf runs; template loading, printing and the info box all read it.
        /// </summary>
        IConfigInterface    Conf;

        /// <summary>
        /// SetConf runs in a set order: printer API and printer list, an explicit OpenPrinter, the
        /// last used printer, the template list, an optional first template, and the template
        /// handler last. An empty printer list throws NoPrinterFoundException. If doOpenTemplate is
        /// set and no template exists, it throws NoTemplateFoundException.
        /// </summary>
        public void SetConf(IConfigInterface conf, bool doOpenTemplate)
        {
            this.Conf = conf;

            conf.localizeResources(Resources);

            #region Printer-Liste

            slpapi = new MelvavioSlpApi(conf);
            slpapi.GetSdkVersion();

            ArrayList prnarr = slpapi.GetPrinterList();

            foreach (object s in prnarr)
                cbPrinters.Items.Add(s);

            if (cbPrinters.Items.Count == 0)
                throw new NoPrinterFoundException(conf.getText("NoSLPInstalled"));
            // Index 0 is set before the SelectionChanged handler is attached, so this selection
            // does not open the printer; the OpenPrinter call below does.
            cbPrinters.SelectedIndex = 0;
            cbPrinters.SelectionChanged += new SelectionChangedEventHandler(cbPrinters_SelectionChanged);

            OpenPrinter();

            #endregion

            #region Auswahl letzten Druckers

            string prnname = conf.getPrinterName();
            if (prnname != null)
            {
                for (int i = 0; i < cbPrinters.Items.Count; i++)
                {
                    // With the handler now attached, a match that changes the selection opens that
                    // printer through cbPrinters_SelectionChanged; if several entries match, the
                    // last one wins.
                    if (cbPrinters.Items[i].ToString() == prnname)
                    {
                        cbPrinters.SelectedIndex = i;
                    }
                }
            }
            #endregion

            #region Template-Liste

            string path = conf.getDataPath();
            string[] files = Directory.GetFiles(
                path,
                string.Format("*.{0}", conf.getFileExtension()));

            foreach (string file in files)
                cbTemplates.Items.Add(
                    Path.GetFileNameWithoutExtension(file));

            if (cbTemplates.Items.Count > 0)
                cbTemplates.SelectedIndex = 0;

            if (doOpenTemplate)
            {
                if (cbTemplates.Items.Count == 0)
                    throw new NoTemplateFoundException(conf.getText("NoTemplate"));
                // Passing null makes OpenTemplate load the template selected in cbTemplates from
                // its file.
                OpenTemplate(null, null);
            }


            // Attached last, so the index 0 selection made above does not load a template a second
            // time.
            cbTemplates.SelectionChanged += new SelectionChangedEventHandler(cbTemplates_SelectionChanged);

            #endregion
        }

        public void ShowCbTemplates(bool show)
        {
            if (show) cbTemplates.Visibility = Visibility.Visible;
            else cbTemplates.Visibility = Visibility.Collapsed;
        }

        #region Fonts

        /// <summary>
        /// The first entry is a fixed header; cbMelvavioFonts_SelectionChanged snaps the selection
        /// back to it. Each of the four fixed IDs gets a FontControl filled from doc.Fonts. A
        /// missing ID yields null from the Hashtable, and that null is passed to SetFont unchanged.
        /// </summary>
        private void AddFonts()
        {
            cbMelvavioFonts.Items.Clear();
            cbMelvavioFonts.Items.Add("Fonts");

            string[] fonts = { "NAMEFONT", "COMPANYFONT", "LABELFONT", "DEFAULT" };

            foreach (string s in fonts)
            {
                FontControl fon = new FontControl();

                fon.SetID(s);
                fon.SetFont((MelvavioFont)doc.Fonts[s]);

                cbMelvavioFonts.Items.Add(fon);

                fon.FontChanged += new FontChangedEventHandler(OnFontChanged);
            }

            cbMelvavioFonts.SelectedIndex = 0;
        }

        /// <summary>
        /// Stores the changed font under the control's ID, redraws the preview, then raises
        /// melvavioFontChangeEvent so that ancestors can react.
        /// </summary>
        private void OnFontChanged(Object sender, FontChangedEventArgs e)
        {
            FontControl fon = (FontControl)sender;

            string id = fon.GetID();
            MelvavioFont fo = e.papyfont;

            doc.Fonts[id] = fo;

            UpdateLabel();
            this.RaiseEvent(new RoutedEventArgs(melvavioFontChangeEvent));
        }
        #endregion

        #endregion

        #region Drucker

        /// <summary>
        /// Öffnet den ausgewählten Drucker.
        /// </summary>
        private void OpenPrinter()
        {
            // Opens the printer whose name is currently selected; with nothing selected
            // SelectedValue is null and the call throws.
            slpapi.OpenPrinter(cbPrinters.SelectedValue.ToString());
        }

        #endregion

        /// <summary>
        /// Gibt die aktuelle Vorschau zurück.
        /// </summary>
        public ImageSource getPreviewImage()
        {
            // Returns a copy, so a caller's changes do not touch the preview; before the first
            // UpdateLabel the source is null and this throws.
            return vorschau.Source.Clone();
        }

        #region XML-Template

        /// <summary>
        /// With templ given, that document is parsed and the data path serves as template
        /// directory. Otherwise the selected name is used, and if it is not an existing file it is
        /// expanded, e.g. Visitor with data path D:\Data and extension xml becomes
        /// D:\Data\Visitor.xml, whose folder then serves as template directory.
        /// </summary>
        public void OpenTemplate(XmlDocument templ, Hashtable _fonts = null)
        {
            isDataUpdateComplete = false;

            xmlTemplate = new XmlTemplate(slpapi, Conf);

            if (templ != null)
            {
                xmlTemplate.SetXmlDoc(templ);
                xmlTemplate.SetTemplateDirectory(Conf.getDataPath());
            }
            else
            {
                string name = cbTemplates.SelectedValue.ToString();

                if (!File.Exists(name))
                    name = Conf.getDataPath() + @"\" + name + "." + Conf.getFileExtension();

                xmlTemplate.OpenFile(name);
                xmlTemplate.SetTemplateDirectory(Path.GetDirectoryName(name));
            }
            // Parsen
            doc = xmlTemplate.Parse();
            xmlDoc = xmlTemplate.getXmlDoc();

            if (_fonts != null)
            {
                // The given table replaces the parsed fonts as the same object, so later font
                // changes are written into the caller's table.
                doc.Fonts = _fonts;
            }

            AddFonts();

            // Old field controls and rows are removed before the grid is rebuilt for the new
            // document.
            ElementGrid.Children.Clear();
            ElementGrid.RowDefinitions.Clear();

            int	Row = 0;

            // Fields are visited in the SortedList's key order, and that order sets the grid rows.
            foreach(object ob in doc.VariableFields.Keys)
            {
                string varName = ob.ToString();
                VariableField field = (VariableField)doc.VariableFields[varName];


                Control control;

                if (field.Field == FieldType.Label)
                {
                    control = field.Element.GetLabelControl();
                    if (control != null)
                    {
                        // Row - 1 puts the label in column 0 of the row taken by the text control
                        // added just before it in key order.
                        Grid.SetRow(control    , Row - 1);
                        Grid.SetColumn(control , 0);

                        control.Style = (Style)Resources["labelStyle"];

                        int index = ElementGrid.Children.Add(control);
                        // The control as stored in the grid is handed back to the element, so the
                        // element keeps a reference to the on-screen control.
                        field.Element.SetLabelControl((Control)ElementGrid.Children[index]);
                    }
                }
                else
                {

                    control = field.Element.GetTextControl();

                    // A row is added only when no row exists yet for this index.
                    if (ElementGrid.RowDefinitions.Count() <= Row)
                        ElementGrid.RowDefinitions.Add(new RowDefinition());

                    // Each text control gets its own row in column 1, and Row moves on to the next
                    // one.
                    Grid.SetRow(control , Row++);
                    Grid.SetColumn(control , 1);

                    control.Style = (Style)Resources["textBoxStyle"];

                    // Events

                    control.LostFocus += new RoutedEventHandler(txtName_LostFocus);
                    // Leaving a field redraws the preview, and Return moves focus to the next
                    // control, which triggers that redraw.
                    control.PreviewKeyDown += new KeyEventHandler(txtName_KeyPress);

                    // Exact type test: only a plain ComboBox also redraws on selection change;
                    // derived types do not.
                    if (control.GetType() == typeof(ComboBox))
                    {
                        (control as ComboBox).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(ListElement_SelectionChanged);
                    }

                    int index = ElementGrid.Children.Add(control);
                    field.Element.SetTextControl((Control)ElementGrid.Children[index]);
                }
            }

            // Set only after every control is in place, so the UpdateLabel call below is the first
            // drawing for this template.
            isDataUpdateComplete = true;

            UpdateLabel();

            // Puts keyboard focus on the first control in the grid so typing can start right away.
            ElementGrid.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }
        #endregion

        /// <summary>
        /// Lays out the template, then draws it through slpapi and shows the result as preview. It
        /// does nothing until a template has been fully loaded.
        /// </summary>
        void UpdateLabel()
        {
            if (!isDataUpdateComplete) return;

            xmlTemplate.SetSizeAndPos();

            ImageSource imgsource = xmlTemplate.Draw(slpapi);

            vorschau.Source = imgsource;
        }

        #region Drucken

        /// <summary>
        /// Druckt das Etikett aus.
        /// </summary>
        private void btnPrint_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Redraws first so that slpapi's image matches the current field contents before it is
            // handed to the print call.
            UpdateLabel();

            // The instance is not kept; it receives the printer image, printer name, false, the
            // fine-mode flag and the selected density value.
            new MelvavioSlpPrint(
                slpapi.GetImage(),
                cbPrinters.SelectedValue.ToString(),
                false,
                (bool)cbFineMode.IsChecked,
                ((DensityItem)cbDensity.SelectedItem).value);

            ElementGrid.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));

            // Stores the printer used, which SetConf reselects on the next start from
            // getPrinterName.
            Conf.setPrinterName(cbPrinters.SelectedValue.ToString());
        }

        #endregion

        #region Events

        private void txtName_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateLabel();
        }

        /// <summary>
        /// Reopens the newly selected printer; a template that is already loaded recomputes its
        /// crop width for that printer.
        /// </summary>
        private void cbPrinters_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            OpenPrinter();

            if (xmlTemplate != null)
                xmlTemplate.setPrinterCropWidth();
        }

        private void cbTemplates_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            OpenTemplate(null);
        }

        /// <summary>
        /// Return moves focus to the next element and is marked handled, so the control itself
        /// never gets the key.
        /// </summary>
        private void txtName_KeyPress(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (e.OriginalSource is FrameworkElement)
                {
                    ((FrameworkElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    e.Handled = true;
                }
            }
        }

        private void ListElement_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateLabel();
        }

        #region Highlight-Effekt
        private void btnPrint_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ((UIElement)sender).Opacity = 1;
        }

        private void btnPrint_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ((UIElement)sender).Opacity = 0.8;
        }

        private void btnPrint_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            ((UIElement)sender).Opacity = 1;
        }

        private void btnPrint_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            ((UIElement)sender).Opacity = 0.8;
        }

        private void btnPrint_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // verstecke etwaigen blauen/gelben Rahmen beim Druckbutton
            btnPrint.BorderBrush = Brushes.Transparent;
        }
        #endregion

        /// <summary>
        /// Any pick from the font list snaps back to the header at index 0, and editing happens in
        /// the FontControl items themselves.
        /// </summary>
        private void cbMelvavioFonts_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb.SelectedIndex > 0)
                cb.SelectedIndex = 0;
        }
        #endregion

        #region Interface-Methoden

        /// <summary>
        /// IsChecked is a nullable bool; comparing with true turns the indeterminate state into
        /// false.
        /// </summary>
        bool ISettings.GetFineMode() { return cbFineMode.IsChecked == true; }

        DensityItem ISettings.GetDensity() { return (DensityItem)cbDensity.SelectedItem; }

        /// <summary>
        /// Returns the live table, so changes made by the caller reach the current document.
        /// </summary>
        Hashtable ISettings.GetFonts() { return doc.Fonts; }

        string ISettings.GetPrinter() { return cbPrinters.Text; }

        #endregion

        #region Zugriff auf XmlDokument
        /// <summary>
        /// Null until a template has been opened.
        /// </summary>
        public XmlDocument getXmlDocument() { return xmlDoc; }
        #endregion

        #region InfoExpander

        // beim Aufklappen Informationen über Folgendes ausgeben: 
        // die SlpVisitor-Version, die SDK-Version und den Datenordner
        private void InfoExpander_Expanded(object sender, RoutedEventArgs e)
        {
            // The text is built only on the first expansion; later expansions show the values read
            // at that time.
            if (InfoText.Text.Length == 0) // nur einmal ausgeben
            {
                string s = "";
                s += string.Format("SlpVisitor: {0}\n", GetAssemblyVersion());
                s += string.Format("SLP SDK: {0}\n", slpapi.GetSdkVersion());
                s += string.Format(Conf.getText("DataFolder") + ": {0}", Conf.getDataPath());
                InfoText.Text = s;
            }
        }

        // Klappt der Info-Bereich des Expanders auf, erscheint der Melvavio-Web-Button
        // Klick darauf öffnet die Webseite des Herstellers
        private void btnMelvavioWeb_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://vendor.example/rdir/slpvisitor");
        }
        #endregion

        #region Expander-Fix: Expander-Button zum Aufklappen kein Tab-Halt
        /// <summary>
        /// Copies the expander's own IsTabStop onto its internal toggle button, so tab behaviour
        /// follows the Expander property.
        /// </summary>
        private void Expander_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is Expander)
            {
                Expander expander = (Expander)sender;
                bool val = expander.IsTabStop;
                SetExpanderToggleButtonIsTabStop(expander, val);
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree. At each level it stops on a ContentPresenter or
        /// on the first control whose type name is exactly ToggleButton, and only that level stops,
        /// so the caller goes on with the remaining siblings.
        /// </summary>
        private void SetExpanderToggleButtonIsTabStop(DependencyObject oDependencyObject, bool fIsTabStop)
        {
            int nCount = VisualTreeHelper.GetChildrenCount(oDependencyObject);

            for (int nChildIndex = 0; nChildIndex < nCount; nChildIndex++)
            {
                DependencyObject oChild = VisualTreeHelper.GetChild(oDependencyObject, nChildIndex);

                // toggle button would be before the content presenter
                if (oChild is ContentPresenter)
                {
                    return;
                }

                // change setting
                if (oChild is Control && oChild.GetType().Name == "ToggleButton")
                {
                    Control oChildControl = (Control)oChild;
                    oChildControl.IsTabStop = fIsTabStop;
                    return;
                }

                // drill in to find toggle button
                SetExpanderToggleButtonIsTabStop(oChild, fIsTabStop);
            }

        }
        #endregion
    }
}
