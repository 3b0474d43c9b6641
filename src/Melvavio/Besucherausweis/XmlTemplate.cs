using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using System.Windows; // for WindowsPoint
using Melvavio.Printer;

namespace Melvavio.Besucherausweis
{
    /// <summary>
    /// this class parses the XML-Template and sets up all the text fields
    /// </summary>
    class XmlTemplate
    {
        private string filename; // name of the XML-Template
        private XmlDocument xmldoc; // loaded and parsed template
        private DocClass doc; // label which is setup by the template definition
        /// <summary>
        /// Width and Height give the printed size, and X and Y give the offset of the print area on
        /// the card.
        /// </summary>
        private Rect PrintArea; // defines the area which the printer prints; the template ABC defines the visible area on the card but we need some clipping for the real printout
        private Point NextPos;
        private string TemplateDirectory; // absolute path where we can find images etc.

        private SlpVisitor.IConfigInterface Conf; // reference to the general config class

        /// <summary>
        /// printer input
        /// </summary>
        public Melvavio.Printer.IPrinterInterface PrinterInterface;

        public XmlTemplate(IPrinterInterface printerInterface, SlpVisitor.IConfigInterface conf)
        {
            PrinterInterface = printerInterface;
            Conf = conf;
        }

        public void SetTemplateDirectory(string s)
        {
            TemplateDirectory = s;
        }

        /// <summary>
        /// open the specific XML file
        /// </summary>
        public void OpenFile(string _filename)
        {
            filename = _filename;
            xmldoc = new XmlDocument();
            // External DTDs and entities are not fetched while loading.
            xmldoc.XmlResolver = null;
            xmldoc.Load(filename);
        }

        /// <summary>
        /// sets the xmldoc to the given document
        /// </summary>
        public void SetXmlDoc(XmlDocument doc)
        {
            // Only the document is replaced. The filename keeps its old value.
            xmldoc = doc;
        }

        /// <summary>
        /// just a helper function to parse all fonts
        /// </summary>
        private void AddFont(XmlNode node)
        {
            MelvavioFont font = new MelvavioFont();
            // All six attributes are required, and a missing one throws. The numbers are parsed
            // with the current culture, and bool.Parse accepts only "true" or "false" in any
            // letter case.
            font.ID = node.Attributes["id"].Value;
            font.Name = node.Attributes["fontname"].Value;
            font.Size = int.Parse(node.Attributes["fontsize"].Value);
            font.Bold = bool.Parse(node.Attributes["bold"].Value);
            font.Italic = bool.Parse(node.Attributes["italic"].Value);
            font.Underline = bool.Parse(node.Attributes["underline"].Value);

            // Text nodes look fonts up while parsing, so a font must appear before any text that
            // uses it.
            doc.AddFont(font);
        }

        /// <summary>
        /// this function handles all typer of texts: text; textwithlabel; list; listwithlabel; date
        /// </summary>
        private void AddText(XmlNode node, DocElement parent)
        {
            string text = node.InnerText;
            // Every text kind needs font, id, labeltext and labelfont, even the kinds without a
            // label.
            string font = node.Attributes["font"].Value;
            string id = node.Attributes["id"].Value;
            string name = node.Attributes["labeltext"].Value;
            string fontlabel = node.Attributes["labelfont"].Value;

            double height;
            double height2;

            DocElementVisibleText element;
            // "Xy" covers ascent and descent. The taller of the label font and the text font wins:
            // with label 14 and text 18, TextHeight is 18.
            Point size = this.PrinterInterface.GetTextSize("Xy", (MelvavioFont)doc.Fonts[fontlabel]);
            height = size.Y;

            size = this.PrinterInterface.GetTextSize("Xy", (MelvavioFont)doc.Fonts[font]);
            height2 = size.Y;

            if (height2 > height)
            {
                height = height2;
            }

            switch (node.Name)
            {
                case "text":
                    // Kinds without a label pass an empty label font, but the label font still
                    // counts toward the height above.
                    element = new DocElementVisibleText(typeof(System.Windows.Controls.TextBox), text, name, false, font, "", parent, doc);
                    break;
                case "textwithlabel":
                    fontlabel = node.Attributes["labelfont"].Value;
                    element = new DocElementVisibleText(typeof(System.Windows.Controls.TextBox), text, name, true, font, fontlabel, parent, doc);
                    break;
                case "list":
                    string list = node.Attributes["list"].Value;
                    // The itemlist must come earlier in the document. For an unknown id the
                    // Hashtable returns null, so the list is null.
                    element = new DocElementVisibleList(typeof(System.Windows.Controls.ComboBox), text, name, false, font, "", parent, doc, (ArrayList)doc.ItemLists[list]);
                    break;
                case "listwithlabel":
                    list = node.Attributes["list"].Value;
                    fontlabel = node.Attributes["labelfont"].Value;
                    element = new DocElementVisibleList(typeof(System.Windows.Controls.ComboBox), text, name, true, font, fontlabel, parent, doc, (ArrayList)doc.ItemLists[list]);
                    break;
                case "date":
                    element = new DocElementVisibleDate(typeof(System.Windows.Controls.DatePicker), text, name, false, font, "", parent, doc);
                    break;
                case "datewithlabel":
                    fontlabel = node.Attributes["labelfont"].Value;
                    element = new DocElementVisibleDate(typeof(System.Windows.Controls.DatePicker), text, name, true, font, fontlabel, parent, doc);
                    break;
                default:
                    // ParseNodes sends only the six names above, so this is reached only if that
                    // switch changes.
                    throw new NotImplementedException(string.Format("Melvavio.Besucherausweis.AddText: Unbekannter Typ: {0}", node.Name));
            }

            element.TextHeight = height;

            // Only non-fixed elements are registered, so SetVariableText can fill them. The same
            // element is stored under id for its text and under id + "<label>" for its label.
            if (bool.Parse(node.Attributes["fixed"].Value) == false)
            {
                doc.AddVariableElement(id, element, SlpVisitor.FieldType.Text);
                doc.AddVariableElement(id + "<label>", element, SlpVisitor.FieldType.Label); // the following append '<label>' to the node when parsing and yield "node<label>", which has to be stored in VariableElements too
            }
        }

        /// <summary>
        /// helper to handle horizonatl lines
        /// </summary>
        private void AddHLine(XmlNode node, DocElement parent)
        {
            int thickness = int.Parse(node.Attributes["thickness"].Value);
            int height = int.Parse(node.Attributes["height"].Value);

            // A line has no width of its own, so X is 0 and only its height comes from the
            // template.
            new DocElementHLine(thickness, parent, doc).Size = new Point(0, height);
        }

        /// <summary>
        /// helper to handle nested vertical box layout
        /// </summary>
        private DocElementVBox HandleVBox(XmlNode node, DocElement parent)
        {
            string sHeight = node.Attributes["height"].Value;
            int Height = int.Parse(sHeight);
            string sWidth = node.Attributes["width"].Value;
            int Width = int.Parse(sWidth);
            DocElementVBox vbox = new DocElementVBox(parent, doc);
            vbox.ChildHeightAuto = bool.Parse(node.Attributes["childheightauto"].Value);
            vbox.Size.X = Width;
            vbox.Size.Y = Height;

            // Children are parsed after the box is sized, with the box as their parent.
            if (node.HasChildNodes)
                ParseNodes(node.ChildNodes, vbox);

            return vbox;
        }
        
        /// <summary>
        /// helper to handle nested horizontal box layout
        /// </summary>
        private DocElementHBox HandleHBox(XmlNode node, DocElement parent)
        {
            // An hbox reads only a width. Its height is not taken from the template.
            DocElementHBox hbox = new DocElementHBox(parent, doc);
            string sWidth = node.Attributes["width"].Value;
            int Width = int.Parse(sWidth);
            hbox.Size.X = Width;
            hbox.ChildWidthAuto = bool.Parse(node.Attributes["childwidthauto"].Value);

            if (node.HasChildNodes)
                ParseNodes(node.ChildNodes, hbox);

            return hbox;
        }

        /// <summary>
        /// Helper to handle itemlist lists
        /// </summary>
        private void HandleItemList(XmlNode node, DocElement parent)
        {
            System.Collections.ArrayList items = new System.Collections.ArrayList();
                
            // Every child counts, whatever its name: <a>x</a><b>y</b> gives ["x","y"]. A later
            // itemlist with the same id replaces an earlier one.
            foreach (XmlNode anode in node)
            {
                items.Add(anode.InnerText);
            }
            doc.ItemLists[node.Attributes["id"].Value] = items;
        }

        /// <summary>
        /// Helper to handle Vordruecke: vordruck image to be print along with the text
        /// </summary>
        private void AddVordruck(XmlNode node)
        {
            Point size = new Point();
            Point pos = new Point();
            size.X = int.Parse(node.Attributes["width"].Value);
            size.Y = int.Parse(node.Attributes["height"].Value);
            pos.X = int.Parse(node.Attributes["x"].Value);
            pos.Y = int.Parse(node.Attributes["y"].Value);

            // src is relative to the template directory, so SetTemplateDirectory must run before
            // Parse.
            string vordrucksrc = TemplateDirectory + "\\" + node.Attributes["src"].Value;
            doc.Vordrucke.Add(new DocVordruckPicture(size, pos, vordrucksrc));
        }

        /// <summary>
        /// Helper to handle Vordrucke text: fixed text to be printed along with the text
        /// </summary>
        private void AddVordruckText(XmlNode node)
        {
            Point size = new Point();
            Point pos = new Point();
            size.X = int.Parse(node.Attributes["width"].Value);
            size.Y = int.Parse(node.Attributes["height"].Value);
            pos.X = int.Parse(node.Attributes["x"].Value);
            pos.Y = int.Parse(node.Attributes["y"].Value);

            string vordrucksrctext = node.InnerText;
            string font = node.Attributes["font"].Value;
            bool bold = bool.Parse(node.Attributes["bold"].Value);
            bool italic = bool.Parse(node.Attributes["italic"].Value);
            // The font size can have decimals and is parsed with the current culture's separator.
            float fontsize = float.Parse(node.Attributes["fontsize"].Value);
            string bgcolor = node.Attributes["bgcolor"].Value;
            string fntcolor = node.Attributes["fntcolor"].Value;

            doc.Vordrucke.Add(new DocVordruckText(size, pos, vordrucksrctext, font, bold, italic, fontsize, bgcolor, fntcolor));
        }

        /// <summary>
        /// this function handle the real order of all layout xml-tags
        /// </summary>
        private void ParseNodes(XmlNodeList nodes, DocElement doc)
        {
            // Nodes are handled in document order, and names not listed below are ignored.
            foreach (XmlNode node in nodes)
            {
                switch (node.Name)
                {
                    // <fonts> only wraps <font> nodes and adds nothing to the layout.
                    case "fonts":
                        ParseNodes(node.ChildNodes, doc);
                        break;
                    case "font":
                        AddFont(node);
                        break;
                    case "itemlist": // itemlists are just collections of strings (e.g. different habitus for persons)
                        HandleItemList(node, doc);
                        break;
                    case "vbox":
                        HandleVBox(node, doc);
                        break;
                    case "hbox":
                        HandleHBox(node, doc);
                        break;
                    case "hline":
                        AddHLine(node, doc);
                        break;
                    case "Vordruck":
                        AddVordruck(node);
                        break;
                    case "VordruckText":
                        AddVordruckText(node);
                        break;
                    case "text":
                    case "textwithlabel":
                    case "list":
                    case "listwithlabel":
                    case "date":
                    case "datewithlabel":
                        AddText(node, doc);
                        break;
                }
            }
        }

        /// <summary>
        /// parses the attributes of the root node which are not related to specific layout
        /// and then all layout nodes
        /// </summary>
        public DocClass Parse()
        {
            XmlNode node = xmldoc.DocumentElement;

            // All of these root attributes are required, and a missing one throws.
            int LabelWidth = int.Parse(node.Attributes["LabelWidth"].Value);
            int LabelHeight = int.Parse(node.Attributes["LabelHeight"].Value);
            PrintArea.Height = double.Parse(node.Attributes["PrintHeight"].Value);
            PrintArea.Width = double.Parse(node.Attributes["PrintWidth"].Value);
            PrintArea.X = double.Parse(node.Attributes["OffsetX"].Value);
            PrintArea.Y = double.Parse(node.Attributes["OffsetY"].Value);
            NextPos.X = PrintArea.X;
            NextPos.Y = PrintArea.Y;
            bool FineMode = bool.Parse(node.Attributes["FineMode"].Value);

            // The constructor takes the height first, then the width.
            doc = new DocClass(LabelHeight, LabelWidth, FineMode);
            doc.PrinterInterface = this.PrinterInterface; 

            // This must follow the DocClass creation, because it reads doc.PrinterInterface.
            setPrinterCropWidth();
            ParseNodes(node.ChildNodes, doc.RootElement);
            return doc;
        }

        /// <summary>
        /// updates the Printer properties to the certain label
        /// </summary>
        public void setPrinterCropWidth()
        {
            // doc exists only after Parse has run.
            doc.PrinterInterface.SetCropWidth(this.PrintArea.Width);
        }

        /// <summary>
        /// Set the variable text in a Dictionary (k v)
        /// </summary>
        public void SetVariableText(Hashtable dict)
        {
            doc.SetVariableText(dict);
        }

        /// <summary>
        /// fine tuning
        /// </summary>
        public void SetSizeAndPos()
        {
            doc.SetSizeAndPos(new Point(PrintArea.Width, PrintArea.Height), new Point(PrintArea.X, PrintArea.Y));
        }

        /// <summary>
        /// renders the doc-object to a visual
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource Draw(Melvavio.Printer.IPrinterInterface PrinterInterface)
        {
            // This draws with the printer passed in, not with the PrinterInterface field.
            return doc.Draw(PrinterInterface);
        }

        public XmlDocument getXmlDoc()
        {
            return xmldoc;
        }
    }
}
