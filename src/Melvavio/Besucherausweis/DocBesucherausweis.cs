/*
 * Lays out and prints a badge built as a tree of DocElement objects, each of which appends itself
 * to its parent's Elements list when constructed. A layout pass calls SetSizeAndPos on the root,
 * and container boxes give each child an offered size and a position, stacking children down
 * (DocElementVBox) or across (DocElementHBox). Draw then walks the same tree and sends lines and
 * texts to an IPrinterInterface, so layout has to run first for positions and label widths to be
 * set. Text elements wrap an editable WPF control and print whatever that control holds at draw
 * time. DocVordruck types describe fixed content: text rendered once into a bitmap, or a picture
 * path.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Collections.Generic;

using Melvavio.Printer;

namespace Melvavio.Besucherausweis
{
     /// <summary>
     /// Pairs a field kind with the text element that shows it; ToString yields the control's
     /// current value for Text fields and the label text for every other kind.
     /// </summary>
     public struct VariableField
     {
         public Melvavio.SlpVisitor.FieldType Field;
         public DocElementVisibleText Element;

         public override string ToString()
         {
             if( Field == Melvavio.SlpVisitor.FieldType.Text )
                 return Element.GetText();

             return Element.GetLabelText();
         }
     };

    /// <summary>
    /// Font description that the elements look up in Document.Fonts by ID and hand to the printer
    /// interface for measuring and drawing text.
    /// </summary>
    public class MelvavioFont
    {
        public string Name;
        public string ID;
        public int Size;
        public bool Bold;
        public bool Italic;
        public bool Underline;
    }

    public partial class DocElement
    {
        /// <summary>
        /// A coordinate of 0 or less means "use what the parent offers"; SetSizeAndPos then fills
        /// it in.
        /// </summary>
        public Point Size;
        public Point Position;
        public DocElement Parent;
        /// <summary>
        /// Children in construction order, which is both the stacking order in boxes and the
        /// drawing order.
        /// </summary>
        public ArrayList Elements;
        public DocClass Document;

        /// <summary>
        /// A null parent makes a root element; any other parent gets this element appended, so
        /// siblings are laid out in the order they were created.
        /// </summary>
        public DocElement(DocElement parent, DocClass doc)
        {
            Document = doc;
            Elements = new ArrayList();
            if (parent != null)
            {
                this.Parent = parent;
                parent.Elements.Add(this);
            }
        }

        //size: required size to be rendered
        public virtual Point SetSizeAndPos(Point maxsize, Point pos)
        {
            // Example: Size (0, 20) offered (300, 100) becomes (300, 20), while a positive size is
            // kept even when larger than the offer. The filled-in value is stored, so a later
            // layout pass keeps it instead of taking a new offer.
            if (Size.X <= 0) Size.X = maxsize.X;
            if (Size.Y <= 0) Size.Y = maxsize.Y;
            Position = pos;

            return Size;
        }

        // a plain element has nothing to print; boxes, lines and texts override this
        public virtual void Draw(IPrinterInterface PrinterInterface)
        {
        }
    }

    /// <summary>
    /// Stacks its children from top to bottom inside its own area and gives label-carrying children
    /// a common label width.
    /// </summary>
    public class DocElementVBox : DocElement
    {
        /// <summary>
        /// When set, the box shares out its own height among the children instead of giving each
        /// child whatever height the earlier ones left.
        /// </summary>
        public bool ChildHeightAuto;

        public DocElementVBox(DocElement parent, DocClass doc)
            : base(parent, doc)
        {

        }

        public override void Draw(IPrinterInterface PrinterInterface)
        {
            foreach (DocElement e in Elements)
            {
                e.Draw(PrinterInterface);
            }
        }

        /// <summary>
        /// Fixes the box's own size first through the base method, then places the children in one
        /// of three modes, and only then aligns labels, because label widths are measured inside
        /// the children's own SetSizeAndPos.
        /// </summary>
        public override Point SetSizeAndPos(Point maxsize, Point pos)
        {
            base.SetSizeAndPos(maxsize, pos);

            if (ChildHeightAuto)
            {
                bool ChildsAreText = true;

                double SumChildHeights = 0;
                foreach (DocElement e in Elements)
                {
                    // Stops at the first child that is not text; the partial sum is then unused,
                    // because that case takes the equal-split branch.
                    if (!(e is ITextInterface))
                    {
                        ChildsAreText = false;
                        break;
                    }
                    else
                    {
                        SumChildHeights += ((ITextInterface)e).GetHeight();
                    }
                }

                // Gap mode needs at least two children, all of them text; a single child, or any
                // non-text child, falls to equal split.
                if (Elements.Count > 1 && ChildsAreText)
                {
                    // The free height is shared as equal gaps, one before each child, each widened
                    // by 1. Example: Size.Y 100 and three children 20 high leave 40, so Increment
                    // is 40/3 + 1 ≈ 14.33 and the children start at pos.Y + 14.33, 48.67 and 83.
                    double Increment = (Size.Y - SumChildHeights) / Elements.Count;
                    Increment += 1;
                    Point CurPos = pos;
                    CurPos.Y += Increment;
                    Point CurMaxSize = new Point(Size.X, Size.Y);
                    foreach (DocElement e in Elements)
                    {
                        // Each child is offered the box width and its own TextHeight; a child that
                        // already has a positive size keeps it.
                        CurMaxSize.Y = ((ITextInterface)e).GetHeight();
                        e.SetSizeAndPos(CurMaxSize, CurPos);
                        CurPos.Y += CurMaxSize.Y + Increment;
                    }
                }
                else
                {
                    // Equal split: a box 90 high with three children offers each 30, placed at
                    // pos.Y, pos.Y + 30 and pos.Y + 60.
                    Point CurSize = new Point(Size.X, Size.Y / Elements.Count);
                    Point CurPos = pos;
                    foreach (DocElement e in Elements)
                    {
                        e.SetSizeAndPos(CurSize, CurPos);
                        CurPos.Y += CurSize.Y;
                    }
                }
            }
            else
            {
                // Each child is offered the height still left from the offer, and the cursor
                // advances by the size it returns; with 100 offered and a first child fixed at 30,
                // the next is offered 70. A child with no height of its own takes all that
                // remains.
                Point CurPos = pos;
                foreach (DocElement e in Elements)
                {
                    Point NewSize = e.SetSizeAndPos(maxsize, CurPos);
                    CurPos.Y += NewSize.Y;
                    maxsize.Y -= NewSize.Y;
                }
            }

            // Finds the widest label among the children and then gives that width to all of them,
            // so their values start at one X; labels of 40 and 55 both become 55.
            int MaxLabelWidth = 0;
            foreach (DocElement e in Elements)
            {
                if (e is ILabelInterface && ((ILabelInterface)e).GetLabelWidth() > MaxLabelWidth)
                    MaxLabelWidth = ((DocElementVisibleText)e).GetLabelWidth();
            }
            foreach (DocElement e in Elements)
            {
                if (e is ILabelInterface)
                    ((ILabelInterface)e).SetLabelWidth( MaxLabelWidth);
            }
            // Returns the box's own size, not the extent of its children.
            return Size;
        }
    }

    /// <summary>
    /// Places its children side by side, with the same auto and remaining-space modes as
    /// DocElementVBox but no text gaps or label alignment.
    /// </summary>
    class DocElementHBox : DocElement
    {
        public bool ChildWidthAuto;

        public DocElementHBox( DocElement parent, DocClass doc) : base(parent,doc)
        {

        }

        public override void Draw(IPrinterInterface PrinterInterface)
        {
            foreach (DocElement e in Elements)
            {
                e.Draw(PrinterInterface);
            }
        }

        public override Point SetSizeAndPos(Point maxsize, Point pos)
        {
            base.SetSizeAndPos(maxsize, pos);

            if (ChildWidthAuto)
            {
                // Auto width splits evenly: 300 wide with three children gives each 100, placed at
                // pos.X, pos.X + 100 and pos.X + 200.
                Point CurChildSize = new Point(Size.X/Elements.Count, Size.Y);
                Point CurPos = pos;
                foreach (DocElement e in Elements)
                {
                    e.SetSizeAndPos(CurChildSize, CurPos);
                    CurPos.X += CurChildSize.X;
                }
            }
            else
            {
                // Each child is offered the width still left, and the cursor moves right by the
                // width it returns.
                Point CurPos = pos;
                foreach (DocElement e in Elements)
                {
                    Point NewSize = e.SetSizeAndPos(maxsize, CurPos);
                    CurPos.X += NewSize.X;
                    maxsize.X -= NewSize.X;
                }                
            }
            return Size;
        }
    }

    /// <summary>
    /// A horizontal line drawn across the element's laid-out area with the given thickness.
    /// </summary>
    class DocElementHLine : DocElement
    {
        public int Thickness;  

        public DocElementHLine(int thick, DocElement parent, DocClass doc)
            : base(parent, doc)
        {
            Thickness = thick;
        }

        public override void Draw(IPrinterInterface PrinterInterface)
        {
            PrinterInterface.DrawHLine(Position, Size, Thickness);
        }
    }

    /// <summary>
    /// A printable value with an optional label in front, backed by an editable WPF control; the
    /// printed value is read from that control when drawing, so edits made in the UI reach the
    /// print.
    /// </summary>
    public class DocElementVisibleText : DocElement, ITextInterface, ILabelInterface
    {
        /// <summary>
        /// Holds the last value passed to SetText; GetText reads the control instead.
        /// </summary>
        protected string Text;
        protected string FontID;
        protected string LabelFontID;
        protected string LabelText;
        bool PrintLabel;
        /// <summary>
        /// Measured in SetSizeAndPos and then overwritten by a parent DocElementVBox with the
        /// widest sibling label; Draw shifts the value right by it.
        /// </summary>
        int LabelWidth;
        /// <summary>
        /// Set from outside; a DocElementVBox in gap mode uses it as this element's height.
        /// </summary>
        public double TextHeight;
        Type TextControlType;
        protected Control TextControl;
        protected Control LabelControl;

        public DocElementVisibleText( Type textControlType, string text, string labeltext, bool printLabel, string font, string labelfont, DocElement parent, DocClass doc)
            : base(parent, doc)
        {
            PrintLabel     = printLabel;
            this.FontID    = font;
            LabelFontID    = labelfont;
            // The trailing space is measured and printed with the label, leaving a gap before the
            // value.
            LabelText      = labeltext + " ";
            TextControlType = textControlType;

            // The control type must have a public parameterless constructor; the control starts
            // empty and gets its text from SetText below.
            TextControl = (Control)TextControlType.GetConstructor(new Type[] { }).Invoke(new Control[] { });

            if (TextControlType == typeof(ComboBox))
            {
                ComboBox cb = TextControl as ComboBox;
                // NaN width lets the ComboBox size to its content, at least 120 wide and aligned
                // to the left.
                cb.Width = double.NaN;
                cb.HorizontalAlignment = HorizontalAlignment.Left;
                cb.MinWidth = 120;
            }

            // Called from this constructor, so overrides in subclasses run before their own
            // constructor bodies; the list and date subclasses override it with nothing, because
            // the base version needs the control to be a TextBox.
            SetEventHandler();

            LabelControl  = new TextLabel(LabelText);        

            // Runs after the control exists because the value is written into the control's Text
            // property.
            SetText(text);

        }

        /// <summary>
        /// Selecting everything on focus lets typing replace the whole value.
        /// </summary>
        private void txtGotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        protected virtual void SetEventHandler()
        {
            TextBox tb = (TextBox)TextControl;
            tb.GotFocus         += new RoutedEventHandler(txtGotFocus);
        }

        public override Point SetSizeAndPos(Point maxsize, Point pos)
        {
            if (PrintLabel)
            {
                // The label is measured in its label font and rounded up, so 57.2 becomes 58;
                // without a printed label LabelWidth is left as it was. A font must be registered
                // under LabelFontID in Document.Fonts.
                LabelWidth = (int)Math.Ceiling(Document.PrinterInterface.GetTextSize(LabelText, (MelvavioFont)Document.Fonts[LabelFontID]).X);
            }

            return base.SetSizeAndPos(maxsize, pos);
        }

        /// <summary>
        /// Both texts get the full element Size; with a label the value starts LabelWidth to the
        /// right, so Position.X 10 and LabelWidth 58 put the value at X 68.
        /// </summary>
        public override void Draw(IPrinterInterface PrinterInterface)
        {
            if (!PrintLabel)
            {
                PrinterInterface.DrawText(Position, Size, (MelvavioFont)Document.Fonts[FontID], GetText());
            }
            else
            {
                PrinterInterface.DrawText(Position, Size, (MelvavioFont)Document.Fonts[LabelFontID], GetLabelText());
                Point pos = new Point();
                pos.Y = Position.Y;
                pos.X = Position.X + LabelWidth;
                PrinterInterface.DrawText(pos, Size, (MelvavioFont)Document.Fonts[FontID], GetText());
            }
        }

        public System.Windows.Controls.Control GetTextControl()
        {
            return this.TextControl;
        }

        /// <summary>
        /// Swapping the control changes where GetText reads from; the focus handler and current
        /// text stay with the old control.
        /// </summary>
        public void SetTextControl(System.Windows.Controls.Control ctrl)
        {
            this.TextControl = ctrl;
        }

        public System.Windows.Controls.Control GetLabelControl()
        {
            return this.LabelControl;
        }

        public void SetLabelControl(System.Windows.Controls.Control ctrl)
        {
            this.LabelControl = ctrl;
        }

        
        //ITextInterface
        void ITextInterface.SetText(string text)
        {
            this.SetText(text);
        }
        /// <summary>
        /// The control type must have a public Text property taking a string, which is set through
        /// reflection.
        /// </summary>
        private void SetText(string text)
        {
            this.Text = text;
            System.Reflection.PropertyInfo p = this.TextControl.GetType().GetProperty("Text");
            p.SetValue(this.TextControl, Text);
        }
        double ITextInterface.GetHeight()
        {
           return TextHeight;
        }
        string ITextInterface.GetText()
        {
            return this.GetText();
        }

        /// <summary>
        /// For a ComboBox a selected entry wins, returned via ToString, and otherwise the typed
        /// text is returned; any other control is read through its Text property.
        /// </summary>
        public string GetText()
        {
            if (this.TextControl.GetType() == typeof(ComboBox))
            {
               ComboBox cb = this.TextControl as ComboBox;
               if(cb.SelectedValue != null)
                  return cb.SelectedValue.ToString();
                else
                 return cb.Text;
            }
            else
            {
                System.Reflection.PropertyInfo p = this.TextControl.GetType().GetProperty("Text");
                return (string)p.GetValue(this.TextControl);
            }
        }

        //ILabelInterface
        void ILabelInterface.SetText(String text)
        {
            // Changes only the text that is measured and printed; LabelControl keeps the text it
            // was built with, and LabelWidth follows on the next layout.
            this.LabelText = text;
        }
        void ILabelInterface.SetLabelWidth(int width)
        {
            this.LabelWidth = width;
        }
        int ILabelInterface.GetLabelWidth()
        {
            return LabelWidth;
        }
        string ILabelInterface.GetText()
        {
            return this.LabelText;
        }

        public string GetLabelText()
        {
            return this.LabelText;
        }

        public int GetLabelWidth()
        {
            return LabelWidth;
        }

        public void SetLabelWidth(int width)
        {
            LabelWidth = width;
        }



    }

    /// <summary>
    /// A text element backed by an editable ComboBox offering a fixed list of entries.
    /// </summary>
    class DocElementVisibleList : DocElementVisibleText
    {
        ArrayList Items;

        public DocElementVisibleList( Type textControlType, string text, string labeltext, bool withLabelControl, string font, string labelfont, DocElement parent, DocClass doc, ArrayList items)
            : base( textControlType, text, labeltext, withLabelControl, font, labelfont, parent, doc)
        {
            Items = items;
            // textControlType must be ComboBox. Each item is added as its ToString text, and
            // IsEditable lets the user type a value that is not in the list.
            ComboBox cb = (ComboBox)TextControl;          
            IEnumerator it= Items.GetEnumerator();
            while( it.MoveNext())
            {
                cb.Items.Add(it.Current.ToString());
            }
            cb.IsEditable = true;

        }


        /// <summary>
        /// Left empty because the base version would cast the ComboBox to TextBox.
        /// </summary>
        protected override void SetEventHandler()
        {
        }
    }
    /// <summary>
    /// A text element backed by a DatePicker showing a short date.
    /// </summary>
    class DocElementVisibleDate : DocElementVisibleText
    {

        public DocElementVisibleDate(Type textControlType, string text, string labeltext, bool withLabelControl, string font, string labelfont, DocElement parent, DocClass doc)
            : base(textControlType, text, labeltext, withLabelControl, font, labelfont, parent, doc)
        {
            // textControlType must be DatePicker.
            DatePicker dp = (DatePicker)TextControl;
            dp.SelectedDateFormat = DatePickerFormat.Short;
            // A date given as text in the template stays; without one the date defaults to the
            // moment of creation.
            if (dp.SelectedDate == null)
                dp.SelectedDate = DateTime.Now;
        }


        /// <summary>
        /// Left empty because the base version would cast the DatePicker to TextBox.
        /// </summary>
        protected override void SetEventHandler()
        {
        }
    }

    /// <summary>
    /// Size and position of fixed content printed on every badge.
    /// </summary>
    class DocVordruck
    {
        public Point Size;
        public Point Position;

        public DocVordruck(Point size, Point position)
        {
            this.Size = size;
            this.Position = position;
        }

    }

    /// <summary>
    /// Renders its text once at construction, centered on a filled background, into a bitmap of the
    /// given size.
    /// </summary>
    class DocVordruckText : DocVordruck
    {
        public System.Drawing.Bitmap bmp;
        string text;

        public DocVordruckText(Point size, Point position, string text, string fontname, bool bold, bool italic, float fontsize, string bgcolor, string fntcolor)
            : base(size, position)
        {
            System.Drawing.Font font;
            System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
            if (bold) style |= System.Drawing.FontStyle.Bold;
            if (italic) style |= System.Drawing.FontStyle.Italic;

            font = new System.Drawing.Font(fontname, fontsize, style);

            // The bitmap size truncates: 120.7 by 40.2 gives 120 by 40 pixels.
            bmp = new System.Drawing.Bitmap((int)size.X, (int)size.Y);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);
            System.Drawing.Rectangle rec = new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height);
             int argb;

             System.Drawing.Color col;
             // Colors are hex ARGB strings parsed into one Int32; eight digits such as "FF000000"
             // (opaque black) come out negative, which FromArgb reads as the same bits. A string
             // that does not parse throws FatalException.
             if (Int32.TryParse(bgcolor, System.Globalization.NumberStyles.HexNumber, null, out argb))
             {
                 col = System.Drawing.Color.FromArgb( argb );
             }
             else
             {
                 throw new Melvavio.SlpVisitor.FatalException(string.Format("'{0}' ist kein gültiger ARGB-Farbwert!", bgcolor));
             }
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush( col ))
                g.FillRectangle(brush, rec);
            System.Drawing.StringFormat format = new System.Drawing.StringFormat();
            format.Alignment = System.Drawing.StringAlignment.Center;
            format.LineAlignment = System.Drawing.StringAlignment.Center;
            if (Int32.TryParse(fntcolor, System.Globalization.NumberStyles.HexNumber, null, out argb))
            {
                col = System.Drawing.Color.FromArgb(argb);
            }
            else
            {
                throw new Melvavio.SlpVisitor.FatalException(string.Format("'{0}' ist kein gültiger ARGB-Farbwert!", fntcolor));
            }
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(col))
                g.DrawString(text, font, brush, rec, format);
            g.Save();
            // Only bmp is kept; the GDI objects that drew it are released.
            format.Dispose();
            g.Dispose();
            font.Dispose();
        }
    }

    /// <summary>
    /// Keeps only the picture path; nothing here opens the file.
    /// </summary>
    class DocVordruckPicture : DocVordruck
    {
        public string Path;

        public DocVordruckPicture(Point size, Point position, string path)
            : base(size, position)
        {
            this.Path = path;
        }
    }


    

 

}
