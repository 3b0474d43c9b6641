/*
 * Drives a tabbed wizard that turns a chosen embedded base template and a column layout into a
 * label template file. The template and layout radio buttons set designerTemplateName and
 * SelectedLayout. GetLabelLayoutXML combines these with the fields arranged in LabelLayout into
 * one XmlDocument and loads it into the Preview control. Entering the Preview tab rebuilds that
 * document, and so does saving. Saving then stamps version, density and font data onto the
 * Preview's document and writes it into the data folder. Config is shared by localization, the
 * Preview, every new DesignerElement and the file paths, and it is saved when the window closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Melvavio.Besucherausweis;
using Melvavio.SlpVisitor;

namespace Melvavio.SlpVisitorDesigner
{
    /// <summary>
    /// Interaction logic for DesignerMainWindow.xaml
    /// </summary>
    public partial class DesignerMainWindow : System.Windows.Window
    {
        private const int LabelWidth = 8900; // width of label
        private const int LabelHeight = 5700; // height of label
        private const int PrintWidth = 7600;  // maximum printable width
        private const int PrintHeight = 3700; // maximum printable height
        private const int OffsetX = 600;      // lower left corner of printable area (horizontal)
        private const int OffsetY = 1600;     // lower left corner of printable area (vertical)
        private const bool FineMode = false;
        /// <summary>
        /// Current layout; it sets the column widths in SelectLayout, picks the checkmark in
        /// UpdateButtonImages and chooses the column widths passed to LabelLayout.GetXml.
        /// </summary>
        private LayoutStyles SelectedLayout;
        /// <summary>
        /// Checkmark images indexed by (int)SelectedLayout, so their order must follow the
        /// LayoutStyles values single, half, twothirds.
        /// </summary>
        private Image[] btnImages;
        /// <summary>
        /// One shared instance, passed to the Preview, to each new DesignerElement, and used for
        /// localized text, the data path and the file extension.
        /// </summary>
        private Melvavio.SlpVisitor.ConfigClass Config;
        /// <summary>
        /// Manifest resource name of the embedded base template that GetLabelLayoutXML loads.
        /// </summary>
        private string designerTemplateName;
        /// <summary>
        /// Font table keyed by font id with MelvavioFont values; it stays null until the Preview
        /// raises a font change or GetLabelLayoutXML has run once, and btnSave_Click writes every
        /// entry into the saved file.
        /// </summary>
        private Hashtable fonts;

        /// <summary>
        /// Returns the executing assembly's version, written into the Vorlage element's Version
        /// attribute on save.
        /// </summary>
        public static string GetAssemblyVersion()
        {
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

            return assembly.GetName().Version.ToString();
        }

        public DesignerMainWindow()
        {
            InitializeComponent();
            // The window opens on the first tab, and SelectionChanged has not fired for it yet, so
            // SetNavButtons has not run; backward is disabled here instead.
            backward.IsEnabled = false;
            Config = new ConfigClass();
            ((IConfigInterface)Config).localizeResources(this.Resources);
            Preview.SetConf(Config, false);

            AddCommandBindings();
            
            // The layout thumbnails are set up, then the first layout is checked and selected, so
            // the wizard always starts with a single-column layout.
            SetLayoutPreviews();
            cbLayout0.IsChecked = true;
            this.btnImages = new Image[] { imgLayout0c, imgLayout1c, imgLayout2c };
            SelectLayout(LayoutStyles.single);
            cbLayout0.Focus();
            // Attached in code after the initial setup so that only real tab changes drive the
            // navigation buttons and the XML rebuild.
            tabcontrol.SelectionChanged += new SelectionChangedEventHandler(tabcontrol_SelectionChanged);

            Preview.ShowCbTemplates(false);
            Preview.melvavioFontChange += new RoutedEventHandler(Preview_melvavioFontChange);
        }

        /// <summary>
        /// Keeps the window's font table in step with the Preview; the sender must implement
        /// ISettings.
        /// </summary>
        void Preview_melvavioFontChange(object sender, RoutedEventArgs e)
        {
            fonts = (sender as ISettings).GetFonts();
        }

        /// <summary>
        /// Gives the L1 thumbnail one column by collapsing its right panel and forcing the column
        /// width to 0. It gives L3 the same 6-star right column that SelectLayout uses for
        /// twothirds.
        /// </summary>
        private void SetLayoutPreviews()
        {
            L1.RightPanel.Visibility = Visibility.Collapsed;
            L1.RightCol.MaxWidth = 0;

            L3.RightCol.Width = new GridLength(6, GridUnitType.Star);
        }

        /// <summary>
        /// Sets the right column of the design surface for the chosen layout. Single hides it
        /// entirely. Half and twothirds show it with 10 or 6 star units, and MaxWidth is lifted
        /// from 0 so the star width can take effect.
        /// </summary>
        private void SelectLayout(LayoutStyles p)
        {
            this.SelectedLayout = p;
            switch (SelectedLayout)
            {
                case LayoutStyles.single:
                    LabelLayout.RightPanel.Visibility = Visibility.Collapsed;
                    LabelLayout.RightCol.MaxWidth = 0;
                    break;
                case LayoutStyles.half:
                    LabelLayout.RightPanel.Visibility = Visibility.Visible;
                    LabelLayout.RightCol.MaxWidth = 999999;
                    LabelLayout.RightCol.Width = new GridLength(10, GridUnitType.Star);
                    break;
                case LayoutStyles.twothirds:
                    LabelLayout.RightPanel.Visibility = Visibility.Visible;
                    LabelLayout.RightCol.MaxWidth = 999999;
                    LabelLayout.RightCol.Width = new GridLength(6, GridUnitType.Star);
                    break;

                default:
                    throw new NotImplementedException(string.Format("SelectLayout {0}", p));
            }
        }

        /// <summary>
        /// Hooks the add and delete designer element commands to this window, so any element inside
        /// it can raise them; both can always execute.
        /// </summary>
        private void AddCommandBindings()
        {
            CommandBinding binding = new CommandBinding(MyCommands.DeleteDesignerElement);
            binding.CanExecute += new CanExecuteRoutedEventHandler(cmdDeleteDesignerElement_CanExecute);
            binding.Executed += new ExecutedRoutedEventHandler(cmdDeleteDesignerElement_Executed);

            this.CommandBindings.Add(binding);

            binding = new CommandBinding(MyCommands.AddDesignerElement);
            binding.CanExecute += new CanExecuteRoutedEventHandler(cmdAddDesignerElement_CanExecute);
            binding.Executed += new ExecutedRoutedEventHandler(cmdAddDesignerElement_Executed);

            this.CommandBindings.Add(binding);
        }

        private void cmdDeleteDesignerElement_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// The removed element is the command's original source; it is removed from both panels
        /// because either one may hold it, and removing from a panel that lacks it does nothing.
        /// </summary>
        private void cmdDeleteDesignerElement_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            LabelLayout.LeftPanel.Children.Remove(e.OriginalSource as UIElement);
            LabelLayout.RightPanel.Children.Remove(e.OriginalSource as UIElement);
        }

        private void cmdAddDesignerElement_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cmdAddDesignerElement_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Each new element shares the window's Config. The command parameter "LeftPanel"
            // targets the left panel, and any other value targets the right one.
            DesignerElement designerElement = new DesignerElement(Config);
            if (e.Parameter.ToString() == "LeftPanel")
            {
                // Inserting at Count-1 keeps the panel's existing last child at the end; the panel
                // must hold at least one child, or the index is -1 and Insert throws.
                LabelLayout.LeftPanel.Children.Insert(LabelLayout.LeftPanel.Children.Count-1, designerElement);
            }
            else
            {
                LabelLayout.RightPanel.Children.Insert(LabelLayout.RightPanel.Children.Count - 1, designerElement); 
            }
        }

        private void cbTemplate1_Click(object sender, RoutedEventArgs e)
        {
            // Selecting a base template rebuilds the preview at once from that embedded resource.
            designerTemplateName = "Melvavio.SlpVisitorDesigner.LabelTemplate.xml";
            GetLabelLayoutXML();
            (sender as RadioButton).IsChecked = true;
            imgTemplate1c.Visibility = Visibility.Visible;
            imgTemplate2c.Visibility = Visibility.Hidden;
        }
        private void cbTemplate2_Click(object sender, RoutedEventArgs e)
        {
            designerTemplateName = "Melvavio.SlpVisitorDesigner.LabelTemplate20mm.xml";
            GetLabelLayoutXML();
            (sender as RadioButton).IsChecked = true;
            imgTemplate1c.Visibility = Visibility.Hidden;
            imgTemplate2c.Visibility = Visibility.Visible;
        }

        private void UpdateButtonImages()
        {
            imgLayout0c.Visibility = Visibility.Hidden;
            imgLayout1c.Visibility = Visibility.Hidden;
            imgLayout2c.Visibility = Visibility.Hidden;
            // Hides all three checkmarks, then shows only the one for the current layout, so
            // exactly one is visible.
            btnImages[(int)SelectedLayout].Visibility = Visibility.Visible;
        }

        private void cbLayout0_Click(object sender, RoutedEventArgs e)
        {
            SelectLayout(LayoutStyles.single);
            (sender as RadioButton).IsChecked = true;
            this.UpdateButtonImages();
        }
        private void cbLayout1_Click(object sender, RoutedEventArgs e)
        {
            SelectLayout(LayoutStyles.half);
            (sender as RadioButton).IsChecked = true;
            this.UpdateButtonImages();
        }
        private void cbLayout2_Click(object sender, RoutedEventArgs e)
        {
            SelectLayout(LayoutStyles.twothirds);
            (sender as RadioButton).IsChecked = true;
            this.UpdateButtonImages();
        }

        /// <summary>
        /// Puts a blurred shadow behind the hovered or focused radio button. The colour is set in
        /// scRGB floats, and direction 315 casts the shadow toward the lower right.
        /// </summary>
        private void SetButtonEffect(object sender)
        {
            System.Windows.Media.Effects.DropShadowEffect shadowEffect = new System.Windows.Media.Effects.DropShadowEffect();
            Color c = new Color();
            c.ScA = 1;
            c.ScB = 0.8f;
            c.ScG = 0.7f;
            c.ScR = 0.4f;
            shadowEffect.Color = c;
            shadowEffect.Direction = 315;
            shadowEffect.ShadowDepth = 1;
            shadowEffect.BlurRadius = 20;
            shadowEffect.Opacity = 1;
            (sender as FrameworkElement).Effect = shadowEffect;
        }

        private void cbLayout1_GotFocus(object sender, RoutedEventArgs e)
        {
            SetButtonEffect(sender);
        }

        private void cbLayout1_LostFocus(object sender, RoutedEventArgs e)
        {
            (sender as FrameworkElement).Effect = null;
        }

        private void cbLayout0_MouseEnter(object sender, MouseEventArgs e)
        {
            SetButtonEffect(sender);
        }

        private void cbLayout0_MouseLeave(object sender, MouseEventArgs e)
        {
            FrameworkElement elem = sender as FrameworkElement;
            // A button that still has keyboard focus keeps its shadow, so the focus cue survives
            // the mouse leaving.
            if (Keyboard.FocusedElement != sender)
            {
                elem.Effect = null;
            }
            UpdateButtonImages();
        }


        /// <summary>
        /// Builds the full template document from the current template resource and layout and
        /// loads it into the Preview. The caller may ignore the returned document because the
        /// Preview holds the result.
        /// </summary>
        private XmlDocument GetLabelLayoutXML()
        {
            System.IO.Stream xmlStream = this.GetType().Module.Assembly.GetManifestResourceStream(designerTemplateName);

            string xmlContent;
            // Each case passes the left and right column widths; they always add up to PrintWidth,
            // for example 3800 + 3800 = 7600 and 4750 + 2850 = 7600, while single uses 7600 and 0.
            switch (SelectedLayout)
            {
                case LayoutStyles.single:
                    xmlContent = LabelLayout.GetXml(PrintWidth.ToString(), "0");

                    break;
                case LayoutStyles.half:
                    xmlContent = LabelLayout.GetXml("3800", "3800");
                    break;
                case LayoutStyles.twothirds:
                    xmlContent = LabelLayout.GetXml("4750", "2850");
                    break;

                default:
                    throw new NotImplementedException("GetLabelLayoutXML: unknown layout");
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlStream);

            xmlStream.Close();

            // The HEADER element's parent has all of its content replaced with two editable text
            // fields, NAME and FIRMA, whose labels come from the localized texts "Name" and
            // "Firma".
            XmlNode n = xmlDoc.GetElementsByTagName("HEADER")[0];
            string s = string.Format("<text name=\"NAME\" id=\"001\" labeltext=\"{0}:\" font=\"NAMEFONT\" labelfont=\"LABELFONT\" fixed=\"false\" ></text>",
                ((IConfigInterface)Config).getText("Name"));
            s += string.Format("<text name=\"FIRMA\" id=\"002\" labeltext=\"{0}:\" font=\"COMPANYFONT\" labelfont=\"LABELFONT\" fixed=\"false\" ></text>",
                ((IConfigInterface)Config).getText("Firma"));
            n.ParentNode.InnerXml = s;
                
            // TEMPLATE is looked up after the header rewrite, so it must lie outside HEADER's
            // parent or it would already be gone; its parent's content becomes the layout XML.
            n = xmlDoc.GetElementsByTagName("TEMPLATE")[0];
             n.ParentNode.InnerXml = xmlContent;

            Preview.OpenTemplate(xmlDoc, this.fonts);

            // On the first call the fonts are still null when passed to OpenTemplate, and are then
            // read back from the Preview.
            if (this.fonts == null)
            {
                fonts = ((ISettings)Preview).GetFonts();
            }
            return xmlDoc;
        }

        /// <summary>
        /// Enables both buttons, then disables forward on the last tab and backward on the first; a
        /// one-tab control would disable both.
        /// </summary>
        private void SetNavButtons()
        {
            this.backward.IsEnabled = true;
            this.forward.IsEnabled = true;

            if (tabcontrol.SelectedIndex == tabcontrol.Items.Count - 1)
            {
                this.forward.IsEnabled = false;
            }
            if (tabcontrol.SelectedIndex == 0)
            {
                this.backward.IsEnabled = false;
            }
        }
 
        private void backward_Click(object sender, RoutedEventArgs e)
        {
            tabcontrol.SelectedIndex -= 1;
        }

        private void forward_Click(object sender, RoutedEventArgs e)
        {
            tabcontrol.SelectedIndex += 1;
        }

        private void tabcontrol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetNavButtons();

            // SelectionChanged bubbles up from selectors inside the tabs, such as lbTemplates,
            // whose added items are strings. The TabItem type check keeps those events from being
            // taken for tab changes.
            if (e.AddedItems.Count > 0 && typeof(TabItem) == e.AddedItems[0].GetType() )
            {
                if ((e.AddedItems[0] as TabItem).Name == "PreviewTab")
                {
                    // Entering the Preview tab rebuilds the preview from the current template,
                    // layout and fields.
                    GetLabelLayoutXML();
                    
                }
                else if ((e.AddedItems[0] as TabItem).Name == "SaveTab")
                {
                    // Entering the Save tab reloads the list of templates already saved.
                    FillTemplateList();
                }
            }
        }

        /// <summary>
        /// Lists the data folder's files with the configured extension by bare file name; selecting
        /// one copies the name into tbFilename.
        /// </summary>
        private void FillTemplateList()
        {
            lbTemplates.Items.Clear();
           
            string dataPath = Config.getDataPath();
            string[] files=Directory.GetFiles(dataPath, "*." + ((IConfigInterface)Config).getFileExtension());
            foreach (string file in files)
            {
                lbTemplates.Items.Add(Path.GetFileNameWithoutExtension(file));
            }

        }
        /// <summary>
        /// Double-clicking a layout thumbnail selects it and moves on to the next tab; marking the
        /// event handled stops it going further.
        /// </summary>
        private void L1_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
 	        cbLayout0_Click(cbLayout0, null);
            tabcontrol.SelectedIndex += 1;
            e.Handled = true;
        }

        private void L2_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
 	        cbLayout1_Click(cbLayout1, null);
            tabcontrol.SelectedIndex += 1;
            e.Handled = true;
        }

        private void L3_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
 	        cbLayout2_Click(cbLayout2, null);
            tabcontrol.SelectedIndex += 1;
            e.Handled = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Config != null)
            {
                Config.saveConfig();
            }
        }

        /// <summary>
        /// Saves the design under the entered name. A blank or whitespace-only name shows an error
        /// and stops. An existing file is overwritten only when the user answers Yes.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            IConfigInterface conf = this.Config;
            string filename = tbFilename.Text.Trim();
            if (filename.Length == 0)
            {
                MessageBox.Show(conf.getText("NoFilenameEntered"), "SlpVisitor",MessageBoxButton.OK,MessageBoxImage.Error);
                return;
            }

            bool save = true;
            // The path is plain concatenation, so the data path must end with a separator: for the
            // name "lobby" the file is dataPath + "lobby." + extension.
            string fullFilename = conf.getDataPath() + filename + "." + conf.getFileExtension();
            if (File.Exists(fullFilename))
            {
                MessageBoxResult res = MessageBox.Show(conf.getText("AskOverwrite"), "SlpVisitor", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (res != MessageBoxResult.Yes)
                {
                    save = false;
                }
 
            }

            if (save)
            {
                // The document is rebuilt first so the saved file matches the current template,
                // layout and fields rather than the last preview.
                GetLabelLayoutXML();
                XmlDocument doc = Preview.getXmlDocument();

                XmlElement node = (XmlElement)doc.GetElementsByTagName("Vorlage")[0];
                // The Vorlage element records the designer version and the Preview's fine mode and
                // density settings.
                node.SetAttribute ("Version", DesignerMainWindow.GetAssemblyVersion()); 
                node.SetAttribute("FineMode", ((ISettings)Preview).GetFineMode().ToString());
                node.SetAttribute("Density", ((ISettings)Preview).GetDensity().ToString());

                XmlElement fonts = (XmlElement)doc.GetElementsByTagName("fonts")[0];
                // Clearing the fonts element's text removes any existing font entries before each
                // entry of the window's font table is appended as a font element.
                fonts.InnerText = "";

                foreach (DictionaryEntry entry in this.fonts)
                {
                    XmlElement font = doc.CreateElement("font");
                    MelvavioFont desfont = (MelvavioFont)entry.Value;
                    font.SetAttribute("id", (string)entry.Key);
                    font.SetAttribute("fontname", desfont.Name);
                    font.SetAttribute("fontsize", desfont.Size.ToString());
                    // Boolean flags are written with bool.ToString, giving "True" or "False".
                    font.SetAttribute("bold", desfont.Bold.ToString());
                    font.SetAttribute("italic", desfont.Italic.ToString());
                    font.SetAttribute("underline", desfont.Underline.ToString());
                    fonts.AppendChild(font);
                }


                doc.Save(fullFilename);
                // The list is refreshed so the new file shows up at once.
                FillTemplateList();
            }
        }

        private void btnPrint_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as UIElement).Opacity = 1;
        }

        private void btnPrint_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as UIElement).Opacity = 0.8;
        }

        private void btnPrint_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as UIElement).Opacity = 1;
        }

        private void btnPrint_LostFocus(object sender, RoutedEventArgs e)
        {
            (sender as UIElement).Opacity = 0.8;
        }

        /// <summary>
        /// Hides the button's border while it has keyboard focus; focus is shown by opacity
        /// instead.
        /// </summary>
        private void btnPrint_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            (sender as Button).BorderBrush=Brushes.Transparent;
        }
        /// <summary>
        /// Pressing the mouse on a thumbnail selects that layout the same way as its radio button.
        /// </summary>
        private void L1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            cbLayout0_Click(cbLayout0, e);

        }
        private void L2_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            cbLayout1_Click(cbLayout1, e);
        }
        private void L3_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            cbLayout2_Click(cbLayout2, e);
        }

        private void lbTemplates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 1) { tbFilename.Text = e.AddedItems[0].ToString(); }
        }


        /// <summary>
        /// Renders each embedded base template through the Preview in turn and captures its image
        /// for the template tab. Afterwards designerTemplateName holds the second template until
        /// the user picks one.
        /// </summary>
        private void updateTemplatePreviews()
        {
            designerTemplateName = "Melvavio.SlpVisitorDesigner.LabelTemplate.xml";
            GetLabelLayoutXML();
            Template1Image.Source = Preview.getPreviewImage();

            designerTemplateName = "Melvavio.SlpVisitorDesigner.LabelTemplate20mm.xml";
            GetLabelLayoutXML();
            Template2Image.Source = Preview.getPreviewImage();
            
        }

        private void DesignerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            updateTemplatePreviews();
        }




    }

}
