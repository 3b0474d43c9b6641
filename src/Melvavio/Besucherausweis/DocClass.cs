/*
 * Holds a printable document in memory: a page size, a tree of elements under a vertical root box,
 * fonts by ID, variable text fields by ID, preprint layers and item lists. Fields are registered
 * with AddVariableElement and filled with SetVariableText. SetSizeAndPos then lays out the root
 * box. Draw renders the tree through a printer interface and combines it with the first preprint
 * layer into one page-sized bitmap. It converts between WPF and System.Drawing images by passing
 * them through the system clipboard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Melvavio.Printer;
using Melvavio.SlpVisitor;

namespace Melvavio.Besucherausweis
{
	public class DocClass
	{
		/// <summary>
		/// X holds the width and Y the height as given to the constructor, in the units that
		/// MM100ToDots converts to printer dots.
		/// </summary>
		public Point					Size;
		private bool FineMode;

		public DocElementVBox			RootElement;
		public Hashtable				Fonts;
		/// <summary>
		/// Maps field ID to VariableField; SortedList keeps the IDs in key order, and enumeration
		/// follows that order.
		/// </summary>
		public SortedList				VariableFields;
		/// <summary>
		/// Preprint layers; Draw uses only the entry at index 0 and needs at least one to be
		/// present.
		/// </summary>
		public ArrayList				Vordrucke;
		public Hashtable				ItemLists;

		public IPrinterInterface PrinterInterface;

		/// <summary>
		/// Note the argument order: height comes first and goes to Size.Y, width second to Size.X.
		/// </summary>
		public DocClass(int _height, int _width, bool _finemode)
		{
			Size.Y = _height;
			Size.X = _width;
			FineMode = _finemode;

			Vordrucke = new ArrayList();

			RootElement = new DocElementVBox(null, this);
			RootElement.ChildHeightAuto = false;

			VariableFields	= new SortedList();
			Fonts			= new Hashtable();
			ItemLists		= new Hashtable();
		}

		public void AddFont(MelvavioFont font)
		{
			// A font whose ID is already present replaces the earlier one under that key.
			Fonts[font.ID] = font;
		}

		/// <summary>
		/// Accepts only elements whose runtime type is DocElementVisibleText or derives from it,
		/// and stores each with its FieldType; registering an ID twice keeps the last element.
		/// </summary>
		public void AddVariableElement(string ID, DocElementVisibleText element, FieldType Field)
		{
			Type type = element.GetType();

			if ( type.IsSubclassOf(typeof(DocElementVisibleText)) == false && type != typeof(DocElementVisibleText) )
			{
				throw new System.Exception(string.Format("{0} ist kein Text-Element", type));
			}
			else
			{
				VariableField field = new VariableField();

				field.Field   = Field;
				field.Element = element;

				VariableFields[ID] = field;
			}
		}

		/// <summary>
		/// Walks the registered IDs and sets the text of each one that dict contains, converted
		/// with ToString. Keys in dict without a registered field are ignored, and fields missing
		/// from dict keep their current text.
		/// </summary>
		public void SetVariableText(Hashtable dict)
		{
			foreach(string id in VariableFields.Keys)
			{
				if ( dict.ContainsKey(id) )
				{
					VariableField field = (VariableField)VariableFields[id];

					// FieldType.Label sends the value through the element's label interface, every
					// other field type through its text interface.
					if ( field.Field == FieldType.Label )
					{
						ILabelInterface labelInt = field.Element;
						labelInt.SetText(dict[id].ToString());
					}
					else
					{
						ITextInterface textInt = field.Element;
						textInt.SetText(dict[id].ToString());
					}
				}
			}
		}

		public void SetSizeAndPos(Point size, Point pos)
		{
			RootElement.SetSizeAndPos(size, pos);
		}

		/// <summary>
		/// Uses its parameter, not the PrinterInterface field of the same name. The printer image
		/// is drawn at the hardware offset on a white canvas of the page size in dots, then the
		/// first preprint layer is drawn over it in its own rectangle.
		/// </summary>
		public System.Windows.Media.Imaging.BitmapSource Draw(IPrinterInterface PrinterInterface)
		{
					int widthInDots = PrinterInterface.MM100ToDots(Size.X);
					int heightInDots = PrinterInterface.MM100ToDots(Size.Y);
					int hardwareoffsetx = PrinterInterface.GetHardWareOffsetX();
					int hardwareoffsety = PrinterInterface.GetHardWareOffsetY();
					PrinterInterface.ClearPage();
					RootElement.Draw(PrinterInterface);

					// Printer Image
					System.Windows.Media.Imaging.BitmapSource source1 = PrinterInterface.GetImage();//background image
					// The clipboard round trip turns the WPF BitmapSource into a
					// System.Drawing.Image, replacing whatever the clipboard held before.
					System.Windows.Clipboard.SetImage(source1);

					System.Drawing.Image img1 = System.Windows.Forms.Clipboard.GetImage();
					System.Drawing.Bitmap Image = new System.Drawing.Bitmap(widthInDots, heightInDots);
					System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(Image);
					System.Drawing.Rectangle rec = new System.Drawing.Rectangle(0, 0, widthInDots, heightInDots);
					g.FillRectangle(System.Drawing.Brushes.White, rec);
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
					g.DrawImage(img1, hardwareoffsetx, hardwareoffsety);

					// Vordruck drauf
					DocVordruck docVordruck = (DocVordruck)Vordrucke[0];
					System.Drawing.Rectangle vorrec = new System.Drawing.Rectangle(
						PrinterInterface.MM100ToDots(docVordruck.Position.X),
						PrinterInterface.MM100ToDots(docVordruck.Position.Y),
						PrinterInterface.MM100ToDots(docVordruck.Size.X),
						PrinterInterface.MM100ToDots(docVordruck.Size.Y));
					// Exact type comparison: a class derived from DocVordruckPicture or
					// DocVordruckText matches neither branch and adds nothing.
					if (docVordruck.GetType() == typeof(DocVordruckPicture))
					{
						DocVordruckPicture docVordruckPicture = (DocVordruckPicture)docVordruck;
						// If the path is missing, the bare file name is tried relative to the
						// current directory, e.g. C:\Forms\card.png becomes card.png. If that is
						// missing too, the rectangle is filled dark red.
						if (System.IO.File.Exists(docVordruckPicture.Path))
						{
							// Disposing the picture releases its file and GDI handle after drawing.
							using (System.Drawing.Image vordruck = new System.Drawing.Bitmap(docVordruckPicture.Path))
								g.DrawImage(vordruck, vorrec);
						}
						else if (System.IO.File.Exists(System.IO.Path.GetFileName(docVordruckPicture.Path)))
						{
							using (System.Drawing.Image vordruck = new System.Drawing.Bitmap(System.IO.Path.GetFileName(docVordruckPicture.Path)))
								g.DrawImage(vordruck, vorrec);
						}
						else
						{
							g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.DarkRed)), vorrec);
						}
					}
					else if (docVordruck.GetType() == typeof(DocVordruckText))
					{
						g.DrawImage((docVordruck as DocVordruckText).bmp, vorrec);
					}
					g.Save();
					g.Dispose();

					// The finished bitmap goes back to WPF through the clipboard as well; the
					// return value is whatever the clipboard holds after the 200 ms wait.
					System.Windows.Forms.Clipboard.SetImage(Image); // so sieht das Ergebnis aus
					System.Threading.Thread.Sleep(200); // das dauert ein bischen, warten wir mal...
					return System.Windows.Clipboard.GetImage();

		}
	}
}
