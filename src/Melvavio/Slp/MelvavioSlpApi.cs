using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Collections;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Melvavio.Utilities;
using Melvavio.Printer;
using Melvavio.SlpVisitor;
using Melvavio.Besucherausweis;

namespace Melvavio.Slp 
{
    /// <summary>
    /// wrapper for StampIT 6 SDK by Seagull Scientific
    /// see http://www.barcode-labels.com
    /// </summary>
	class MelvavioSlpApi : IPrinterInterface
    {
		#region SLP API out Functions 
        /// <summary>
        /// Native entry points of SlpApi.dll. Positions and sizes passed to them are in printer
        /// dots.
        /// </summary>
        [DllImport("SlpApi.dll")]
        static extern int SlpGetErrorCode();

        [DllImport("SlpApi.dll")]
        static extern int SlpDeleteFont(IntPtr hFont);

        [DllImport("SlpApi.dll")]
        static extern int SlpGetLabelHeight();

        [DllImport("SlpApi.dll")]
        static extern int SlpGetLabelWidth();

        [DllImport("SlpApi.dll")]
        static extern bool SlpDrawRectangle(
			int x,			    // in: Left bound 
			int y,			    // in: Upper bound 
			int width,		    // in: Width
			int height,		    // in: Height
			int thickness);	    // in: Thickness in dots or <= 0 for fill

        [DllImport("SlpApi.dll")]
        static extern bool SlpDrawLine(
            int xStart,	    // in: X starting point location
            int yStart,	    // in: Y starting point location
            int xEnd,	    // in: X ending point location
            int yEnd,	    // in: Y ending point location
            int thickness); // in: Line thickness in dots (default = 1)

        [DllImport("SlpApi.dll")]
        static extern bool SlpStartLabel();

        [DllImport("SlpApi.dll")]
        static extern bool SlpEndLabel();

        [DllImport("SlpApi.dll")]
        static extern void SlpClosePrinter();

        [DllImport("SlpApi.dll")]
        static extern void SlpCopyLabelToClipboard();

        [DllImport("SlpApi.dll")]
        static extern void SlpDebugMode(
			uint dwMode);   // in: Debug mode flags (see above)

        [DllImport("SlpApi.dll")]
        static extern int SlpSetRotation(
			int	nAngle);	// in: 0, 90, 180 or 270 degree angle

        [DllImport("SlpApi.dll")]
        static extern int SlpFindPrinters(
			bool bAllPrinters);	// in: Set TRUE to enumerate all 
								//     printers, FALSE for just
								//     SLP related printers.

        [DllImport("SlpApi.dll")]
        static extern int SlpGetPrinterDPI();

        [DllImport("SlpApi.dll", CharSet=CharSet.Unicode)]
        static extern void SlpComment(string wszComment);

        [DllImport("SlpApi.dll", CharSet=CharSet.Unicode)]
        static extern bool SlpOpenPrinter(
            string szPrinterName,	// in: Printer Name[^]
            int nID,            	// in: SLPPAPER_UNDEFINED if unknown
            bool fPortrait);	// 	 in: Orientation; ORIENT_LANDSCAPE or ORIENT_PORTRAIT

        [DllImport("SlpApi.dll", CharSet=CharSet.Unicode)]
        static extern IntPtr SlpCreateFont(
			string wszName,		// in: Font family name
			int nPoints,		// in: Font point size
			int nAttributes);	// in: Font attributes

        [DllImport("SlpApi.dll", CharSet=CharSet.Unicode)]
        static extern bool SlpDrawTextXY(
            int x,                                  // in: Left coordinate
            int y,                                  // in: Top coordinate
            IntPtr hFont,                           // in: Handle to font to be drawn
            string wszText);                        // in: Text string to be drawn

        [DllImport("SlpApi.dll", CharSet=CharSet.Unicode)]
        static extern int SlpGetTextWidth(
            IntPtr hFont,                           // in: Handle to font to be used
            string wszText);                        // in: NULL-terminated text string

        [DllImport("SlpApi.dll", CharSet=CharSet.Unicode)]
        static extern int SlpGetTextHeight(
            IntPtr hFont,                           // in: Handle to font to be used
            string wszText);                        // in: NULL-terminated text string

        [DllImport("SlpApi.dll", CharSet=CharSet.Unicode)]
        static extern bool SlpDrawBarCode(
			int nLeft,	    	// in: Left position
			int nTop,	    	// in: Top position
			int nRight,	    	// in: Right position
			int nBottom,    	// in: Bottom position
			string wszText);  	// in: NULL-terminated text

        [DllImport("SlpApi.dll", CharSet=CharSet.Unicode)]
        static extern bool SlpDrawPicture(
			int nLeft,	    	// in: Left position
			int nTop,	    	// in: Top position
			int nRight,	    // in: Right position
			int nBottom,    	// in: Bottom position
			string wszPath);	// in: File name of picture file

        [DllImport("SlpApi.dll", CharSet=CharSet.Unicode)]
        static extern bool SlpSetBarCodeStyle(
			int nSymbology,		// in: Bar code symbology
			int nRatio,			// in: Wide / narrow bar ratio * 1000
			int nMode,			// in: Mode for symbology (if any)
			int nSecurity,		// in: Error correction level
			bool bReadableText,	// in: True if human-readable text 
			int nFontHeight,	// in: Font height in dots
			int nFontAttributes,	// in: Attribute flags for font
			string wszFaceName);	// in: Typeface name for
								//     human-readable text

        [DllImport("SlpApi.dll", CharSet=CharSet.Unicode)]
        static extern int SlpGetVersion(
			StringBuilder wszVersion);	    // out: Version string

        /// <summary>
        /// Unlike the other string calls, this one is declared Ansi, so the buffer is filled with
        /// 8-bit characters and converted on return.
        /// </summary>
        [DllImport("SlpApi.dll", CharSet=CharSet.Ansi)]
        static extern int SlpGetVersionEx(
			StringBuilder wszVersion,   // in: caller allocates StringBuilder
			int nMaxLength);		    // in: max characters WITHOUT
										//     the null terminator

        [DllImport("SlpApi.dll", CharSet=CharSet.Unicode)]
        static extern int SlpGetPrinterName(
			int nIndex,		// in: submit (1 to N), where N is return value
							//     from SlpFindPrinters() to get the names.
			StringBuilder wszPrinterName,	// in: caller allocates StringBuilder
			int nMaxLength);		// in: max characters WITHOUT
									//     the null terminator

        [DllImport("SlpApi.dll", CharSet=CharSet.Unicode)]
        static extern int SlpGetErrorString(
			StringBuilder wszText,	// in: caller allocates StringBuilder
			int nMaxLength);		// in: max characters WITHOUT
									//     the null terminator

        [DllImport("SlpApi.dll", CharSet=CharSet.Unicode)]
        static extern int SlpGetBarCodeWidth(
			int nLeft,	    // in: Left	position
			int nTop,	    // in: Top position
			int nRight,	    // in: Right position
			int nBottom,    // in: Bottom position
			string lpText);   // in: ascii-null terminated text for barcode

		#endregion

		#region Constants

		// Debug flags for SlpDebugMode( dwMode )
		private const int Debug_Off =			0x00;
		private const int Debug_On =			0x01;
		private const int Debug_Log =			0x02;
		private const int Debug_Virtual_Print =	0x04;
		private const int Debug_Msg_Box =		0x08;
		private const int Debug_Out_Dbg_Str =	0x10;
		private const int Debug_Enter_Exit =	0x20;

		// Attribute flags for SlpCreateFont( nFontAttributes )
		private const int Attr_Normal =		0x0;
		private const int Attr_Bold =		0x1;
		private const int Attr_Italic =		0x2;
		private const int Attr_Underline =	0x4;

		// Values for orientation of SlpOpenPrinter( fPortrait )
		private const bool Orient_Landscape =		false;
		private const bool Orient_Portrait =		true;

		// From Slpad.h
		private const int Size_Standard				= 1;
		private const int Size_Shipping				= 2;
		private const int Size_Diskette				= 3;
		private const int Size_Large				= 4;
		private const int Size_Multipurpose			= 5;
		private const int Size_VHS_Spine			= 7;
		private const int Size_VHS_Face				= 8;
		private const int Size_8mm_Spine			= 9;
		private const int Size_Folder				= 10;
		private const int Size_35mm					= 11;
		private const int Size_Badge				= 12;
		private const int Size_Euro_N				= 13;
		private const int Size_Euro_W				= 14;
		private const int Size_ZipDisk				= 15;
		private	const int Size_Jewelry				= 17;
		private	const int Size_Euro_Name_Tag		= 18;
		private	const int Size_Hanging_Folder_3		= 19;
		private	const int Size_Hanging_Folder_5		= 20;
		private	const int Size_Euro_Hanging_Folder	= 21;
		private	const int Size_Fanfold_Card_Stock	= 22;
		private	const int Size_Euro_Name_Tag_Large	= 23;
		private	const int Size_Retail_Label			= 24;
		private	const int Size_Security_Paper		= 25;
		private	const int Size_Topcoated_Paper		= 26;
		private	const int Size_Return_Address		= 27;
		private	const int	Size_Round				= 28;
		private	const int	Size_Multi_Part			= 29;
		private	const int	Size_Clear_Return_Address= 30;
		private	const int	Size_Tamper_Proof_Label	= 31;
		private	const int	Size_Postage_Label		= 32;
		private	const int	Size_Large_Postage_Label= 33;
		private	const int	Size_Round_2			= 34;

		// Error Codes for SlpApi.dll
		private const int	SlpApi_Error_No_Error				= 0;
		private const int	SlpApi_Error_No_Dc					= -1;
		private const int	SlpApi_Error_Generic_Error			= -2;
		private const int	SlpApi_Error_Bad_Label_Type			= -3;
		private const int	SlpApi_Error_Bad_Font_Handle		= -4;
		private const int	SlpApi_Error_Bad_Thickness			= -5;
		private const int	SlpApi_Error_Bad_BarCode_Style		= -6;
		private const int	SlpApi_Error_Bad_Printer_Type		= -7;
		private const int	SlpApi_Error_Invalid_Port			= -8;
		private const int	SlpApi_Error_Invalid_Label_Type		= -9;
		private const int	SlpApi_Error_Invalid_BarCode_Handle	= -10;
		private const int	SlpApi_Error_Invalid_Bitmap_Handle	= -11;
		private const int	SlpApi_Error_No_BarCode_Lib			= -12;
		private const int	SlpApi_Error_Invalid_Library_Function= -13;
		private const int	SlpApi_Error_Printer_Open_Error		= -14;
		private const int	SlpApi_Error_Invalid_Image_File		= -15;
		private const int	SlpApi_Error_Image_Error			= -16;
		private const int	SlpApi_Error_Buffer_Too_Small		= -17;
		private const int	SlpApi_Error_Invalid_Error			= -18;
		private const int	SlpApi_Error_Out_Of_Printable_Area	= -19;

		// BarCode Symbologies
		private const int	SLP_BC_CODE39			 = 1;
		private const int	SLP_BC_CODE2OF5			 = 2;
		private const int	SLP_BC_CODABAR			 = 3;
		private const int	SLP_BC_CODE128			 = 4;
		private const int	SLP_BC_UPC				 = 5;
		private const int	SLP_BC_UPCE				 = 6;
		private const int	SLP_BC_EAN13			 = 7;
		private const int	SLP_BC_POSTNET			 = 8;
		private const int	SLP_BC_RM4SCC			 = 9;
		private const int	SLP_BC_EAN8			 = 10;
		private const int	SLP_BC_EAN128			 = 11;
		private const int	SLP_BC_INTELLIGENT_MAIL_BARCODE	 = 12;

		// 2D Barcode Symbologies
		private const int	SLP_BC_MAXICODE		 = 20;
		private const int	SLP_BC_PDF417		 = 21;
		private const int	SLP_BC_DATAMATRIX	 = 22;
		private const int	SLP_BC_QR			 = 23;

		// Reduced Space Symbologies
		private const int	SLP_BC_GS1DB_OMNIDIRECTIONAL		 = 30;
		private const int	SLP_BC_GS1DB_TRUNCATED				 = 31;
		private const int	SLP_BC_GS1DB_STACKED				 = 32;
		private const int	SLP_BC_GS1DB_STACKED_OMNIDIRECTIONAL = 33;
		private const int	SLP_BC_GS1DB_LIMITED				 = 34;
		private const int	SLP_BC_GS1DB_EXPANDED				 = 35;
		private const int	SLP_BC_GS1DB_EXPANDED_STACKED		 = 36;

		/// <summary>
		/// Paper id and orientation passed on every open.
		/// </summary>
		private const int SLPPAPER_ID = Size_Euro_W;
		private const bool ORIENTATION = Orient_Landscape;
		#endregion

		#region Member

		bool printerOpen;
		string printername;
		/// <summary>
		/// Set only by OpenPrinter. Every dots/millimetre conversion uses it, so conversions are
		/// meaningful only after a successful open.
		/// </summary>
		int dpi;
		/// <summary>
		/// Label width (X) and height (Y) in 1/100 mm.
		/// </summary>
		Point paperSize;
		/// <summary>
		/// Offsets in dots, subtracted from every drawing position just before it is passed to the
		/// DLL.
		/// </summary>
		int HardwareOffsetX;
		int HardwareOffsetY;
		BitmapSource img;
		/// <summary>
		/// Applied to the clipboard image in GetImgFromApi and set through SetCropWidth.
		/// </summary>
		Int32Rect CropRect;
		IConfigInterface Conf;
		#endregion

		public MelvavioSlpApi(IConfigInterface conf)
		{
			Conf = conf;
		}
		/// <summary>
		/// manageable sets cropping rect for gimp-api, slp-api doesn't crop at all
		/// </summary>
		/// <param name="crop"></param>
		void SetCropRect(Int32Rect crop)
		{
			CropRect = crop;
		}
		/// <summary>
		/// crop is a width in 1/100 mm. The height is the full label height, so an open printer is
		/// needed for a non-zero height. At 300 dpi a crop of 5400 gives 5400*300/2540 = 637.8,
		/// rounded to 638 dots.
		/// </summary>
		void IPrinterInterface.SetCropWidth(double crop)
		{
			Int32Rect cropWidth = new Int32Rect();
			cropWidth.X = 0;
			cropWidth.Y = 0;
			cropWidth.Width = MM100ToDots(crop);
			cropWidth.Height = MM100ToDots(paperSize.Y);
			SetCropRect (cropWidth);
		}
		/// <summary>
		/// returns array of available (shared) printers
		/// </summary>
		ArrayList IPrinterInterface.GetPrinterList()
		{
			return GetPrinterList();
		}
		ArrayList GetPrinterList()
		{
			ArrayList printerlist = new ArrayList ();

			// false limits the enumeration to SLP-related printers.
			int count = SlpFindPrinters (false);

			for (int i=0; i < count; i++)
			{
				StringBuilder pname = new StringBuilder(1024);
				// The printers are numbered from 1. A returned length above the 1024-character
				// buffer is treated as a name that did not fit.
				if(SlpGetPrinterName (i + 1, pname, 1024) > 1024)
				{
					throw new Exception ("Printer name too long!");
				}
				// The list holds the StringBuilder objects, not strings, so callers read the name
				// through ToString.
				printerlist.Add (pname);
			}

			return printerlist;
		}

		/// <summary>
		/// copies label from clipboard into img image
		/// </summary>
		void GetImgFromApi()
		{
			BitmapSource bitmap = null;
			// Renders the current label into the clipboard, and the image is then read back from
			// there.
			SlpCopyLabelToClipboard();
			// Up to 50 attempts 100 ms apart, about 5 seconds in all, while the clipboard cannot
			// be read.
			int repeat = 50;
			int waittime = 100;
			while (repeat-- > 0)
			{
				try
				{
					bitmap = Clipboard.GetImage();
					// Ends the loop after the first read that does not throw, even if that read
					// returned null.
					repeat = 0;
				}
				catch 
				{
					System.Threading.Thread.Sleep (waittime);
				}
			}
			// Without an image the label cannot be shown or printed, and the previous label's
			// image must not stand in for it.
			if (bitmap == null)
				throw new Exception ("MelvavioSlpApi GetImage: the label image could not be read from the clipboard!");
			img = MelvavioUtils.CropBitmapSource(bitmap, CropRect);
		}

		/// <summary>
		/// opens printer
		/// </summary>
		bool IPrinterInterface.OpenPrinter(string newprintername)
		{
			return OpenPrinter(newprintername);
		}
		bool OpenPrinter(string newprintername)
		{
			// Reopening closes the current printer first, so only one SLP printer is open at a
			// time.
			if(printerOpen)
			{
				SlpClosePrinter();
				printerOpen = false;
			}
			
			printername = newprintername;

			printerOpen = SlpOpenPrinter (printername, SLPPAPER_ID, ORIENTATION);

			if(printerOpen)
			{
				// A label is started before drawing. ClearPage restarts it the same way.
				SlpStartLabel ();
				System.Threading.Thread.Sleep (100); // Hack: if we send Slp-Methods too fast they stomach it and do nothing!!!

				dpi = SlpGetPrinterDPI();

				paperSize = new Point();
				// The label size comes back in dots. At 300 dpi, 1000 dots become 1000*2540/300 =
				// 8466.7, rounded to 8467.
				paperSize.X = DotsToMM100( SlpGetLabelWidth());
				paperSize.Y = DotsToMM100( SlpGetLabelHeight());

				// Fixed offsets of 6 mm and 4.5 mm. At 300 dpi these are 71 and 53 dots.
				HardwareOffsetX = MM100ToDots(600);
				HardwareOffsetY = MM100ToDots(450);
			}
			return printerOpen;
		}

		/// <summary>
		/// close printer
		/// </summary>
		bool IPrinterInterface.ClosePrinter()
		{
			if(printerOpen == true)
			{
				SlpClosePrinter();
				printerOpen = false;
			}
			// Also true when no printer was open.
			return (!printerOpen);
		}

		/// <summary>
		/// Gets paper size in 1/100 mm. returned as Point
		/// </summary>
		Point IPrinterInterface.GetPaperSize()
		{
			if (printerOpen == false)
				throw new Printer.PrinterNotOpenException();
			return paperSize;
		}

		/// <summary>
		/// resets buffer
		/// </summary>
		void IPrinterInterface.ClearPage()
		{
			if (printerOpen == false)
				throw new Printer.PrinterNotOpenException();
			SlpStartLabel();
		}

		/// <summary>
		/// gets the labelprinter to flusch the clipboard-image
		/// and copies it to img
		/// </summary>
		/// <returns></returns>
		System.Windows.Media.Imaging.BitmapSource IPrinterInterface.GetImage()
		{
			if (printerOpen == false)
				throw new Printer.PrinterNotOpenException();

			GetImgFromApi();
			return img;
		}

		int IPrinterInterface.GetDpi()
		{
			// Queried from the DLL on every call instead of taken from the cached dpi, and without
			// the open check.
			return SlpGetPrinterDPI();
		}

		IntPtr CreateFont(MelvavioFont pf)
		{ 
			// The attribute flags are separate bits, so bold, italic and underline combine freely.
			int attributes = Attr_Normal;

			if (pf.Bold == true)
				attributes |= Attr_Bold;

			if (pf.Italic == true)
				attributes |= Attr_Italic;

			if (pf.Underline == true)
				attributes |= Attr_Underline;

			// Each call creates a new native font handle, which the caller deletes with
			// SlpDeleteFont.
			return SlpCreateFont(pf.Name, pf.Size, attributes);
		}

		/// <summary>
		/// draws text onto buffer
		/// </summary>
		void IPrinterInterface.DrawText(Point pos, Point size, MelvavioFont papyfont, string text)
		{
			//round: ShrinkToFit or Xtext < 0 ((hers: max(0, ...) 
			int x = MM100ToDots(pos.X);
			// Only x is clamped to the left edge; y may stay negative.
			if (x<0)
				x = 0;

			//round
			int y = MM100ToDots(pos.Y);
		
			IntPtr hFont = CreateFont(papyfont);

			//compute start posY
			int textHeight = SlpGetTextHeight(hFont, text);

			// Vertical placement is half the box height minus 0.78 of the text height. A box of
			// 1000 (118 dots at 300 dpi) with text 40 dots high gives 59 - 31.2 = 27.8, so y moves
			// down 28 dots.
			double diffY = MM100ToDots(size.Y) / 2d;
			diffY -= (textHeight * 0.78);  //seems to look better
			y = y + (int)Math.Round(diffY,0);

			// Positions are computed on the whole label and shifted by the hardware offset only
			// here.
			SlpDrawTextXY(
				x - HardwareOffsetX,      // in: Left coordinate xuv bleibt 0
				y - HardwareOffsetY,      // in: Top coordinate xuv bleibt 0
				hFont,                    // in: Handle to font to be drawn
				text);                    // in: Text string to be drawn
			SlpDeleteFont(hFont);

		}
        
		/// <summary>
		/// draws a black rectangle with the given thickness onto buffer
		/// </summary>
		void IPrinterInterface.DrawHLine(Point pos, Point size, int thickness)
		{
			// A thickness of 0 draws nothing and skips all checks.
			if (thickness == 0) 
				return;
			// Both values are still in 1/100 mm here, so they are compared before conversion to
			// dots.
			if (size.Y < thickness)
				throw new Exception ("MelvavioSlpApi DrawHLine: Height is less than line thickness!");

			// thickness in 1/100 mm
			int nthickness = MM100ToDots(thickness);
			// Thicknesses under half a dot round to 0 and are raised to one dot.
			if (nthickness == 0) //because of round !
				nthickness = 1;
			// At 300 dpi, 8 dots is about 68/100 mm. 72 gives 8.5, which Math.Round rounds to even
			// (8). 73 gives 8.6, rounds to 9 and throws.
			if (nthickness >8)
				throw new Exception ("MelvavioSlpApi DrawHline: Line is thicker than 8 dots!");

			int nheight = MM100ToDots (size.Y);
			int nwidth = MM100ToDots (size.X);

			int nposX = MM100ToDots (pos.X);
			if (nposX<0)
				nposX = 0; 

			int nposY = MM100ToDots (pos.Y);

			// draw line in center of height => needs some maths
			int diffY = (int)Math.Round ((nheight - nthickness) / 2d, 0);
			// Math.Round rounds halves to even. A height of 24 and a thickness of 3 give 10.5, so
			// the line starts 10 dots down.
			nposY = nposY + diffY;
			// Same y at both ends gives a horizontal line nwidth dots long from the clamped x.
			SlpDrawLine(
				nposX - HardwareOffsetX,
				nposY - HardwareOffsetY,
				nposX - HardwareOffsetX + nwidth,
				nposY - HardwareOffsetY,
				nthickness);
		}

		Point IPrinterInterface.GetTextSize(string text, MelvavioFont papyfont)
		{
			return GetTextSize(text, papyfont);
		}

		int IPrinterInterface.GetHardWareOffsetX()
		{
			return HardwareOffsetX;
		}
		int IPrinterInterface.GetHardWareOffsetY()
		{
			return HardwareOffsetY;
		}
		public Point GetTextSize(string text, MelvavioFont papyfont)
		{
			if (printerOpen == false)
				throw new Printer.PrinterNotOpenException();

			Point rect = new Point();

			IntPtr hFont = CreateFont(papyfont);

			// Both measurements are in dots and are converted to 1/100 mm to match GetPaperSize.
			rect.X = DotsToMM100 ( SlpGetTextWidth (hFont, text));
			rect.Y = DotsToMM100 ( SlpGetTextHeight (hFont, text));
			SlpDeleteFont(hFont);

			return rect;
		}
		int IPrinterInterface.DotsToMM100(int v)
		{
			return DotsToMM100(v);
		}
		int IPrinterInterface.MM100ToDots(int v)
		{
			return MM100ToDots(v);
		}
		int IPrinterInterface.MM100ToDots(double v)
		{
			return MM100ToDots(v);
		}
		string IPrinterInterface.GetSdkVersion()
		{
			StringBuilder wszText = new StringBuilder(1024);
			try
			{
				// Needs no open printer. If SlpApi.dll cannot be loaded, the call throws
				// DllNotFoundException, which becomes a fatal error with text from the
				// configuration.
				SlpGetVersionEx (wszText, 1024);
			}
			catch (DllNotFoundException)
			{
				throw new FatalException (Conf.getText("SmartLabelCreatorNotInstalled"));
			}
			return wszText.ToString();
		}

		int DotsToMM100(int v)
		{
			// One inch is 2540 hundredths of a millimetre. At 300 dpi, 300 dots give 2540.
			return (int)Math.Round((v*25.4d*100d)/dpi,0);
		}
		int MM100ToDots(int v)
		{
			// Inverse of DotsToMM100, rounded to whole dots. 2540 at 300 dpi gives 300 dots.
			return (int)Math.Round((v*(dpi/(25.4d*100d))),0);
		}
		int MM100ToDots(double v)
		{
			return (int)Math.Round((v*(dpi/(25.4d*100d))),0);
		}
	}
}
