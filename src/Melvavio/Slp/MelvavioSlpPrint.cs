/*
 * Turns a 1-bit label bitmap into a raw printer command stream and hands it to the Windows
 * spooler. GetDensityItemCollection supplies the density choices whose byte is passed to the
 * MelvavioSlpPrint constructor. That constructor does all the work at once. It writes the indent,
 * density and speed settings, then one print command per non-blank row, with runs of blank rows
 * folded into vertical tabs, then a form feed. RawPrinterHelper wraps these bytes in one RAW
 * spooler document and page.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections;
using System.Windows;
using System.Runtime.InteropServices;

namespace Melvavio.Slp
{
	/// <summary>
	/// Choice list item: ToString returns the label, so a list control shows the percentage text
	/// while value holds the byte to send.
	/// </summary>
	public class DensityItem
	{
		public string text;
		public byte value;
		public DensityItem(string s, byte v)
		{
			text = s;
			value = v;
		}
		public override string ToString()
		{
			return text;
		}
	}
	/// <summary>
	/// sends BitmapSource image to printer
	/// </summary>
	class MelvavioSlpPrint
	{
		#region Constants
		/// <summary>
		/// Command bytes that open each instruction in the stream built by the constructor; the
		/// bytes that follow depend on the command.
		/// </summary>
		private const byte CMD_NOP		= 0x01;
		private const byte CMD_PRINT	= 0x04;
		private const byte CMD_PRINTRLE	= 0x05;
		private const byte CMD_MARGIN	= 0x06;
		private const byte CMD_REPEAT	= 0x07;	
		private const byte CMD_TAB		= 0x09;
		private const byte CMD_LINEFEED	= 0x0A;
		private const byte CMD_VERTTAB	= 0x0B;
		private const byte CMD_FORMFEED	= 0x0C;
		
		// Set Speed
		private const byte CMD_SETSPEED	= 0x0D;
		private const byte SPEED_HIGH	= 0x01;
		private const byte SPEED_LOW	= 0x02;
		
		// Set Density
		private const byte CMD_DENSITY	= 0x0E;
		/// <summary>
		/// Density arguments for CMD_DENSITY; the constructor writes the chosen byte right after
		/// the command byte without checking it.
		/// </summary>
		public const byte DENSITY_70			= 0xFA;
		public const byte DENSITY_75			= 0xFB;
		public const byte DENSITY_80			= 0xFC;
		public const byte DENSITY_85			= 0xFD;
		public const byte DENSITY_90			= 0xFE;
		public const byte DENSITY_95			= 0xFF;
		public const byte DENSITY_100			= 0x00;
		public const byte DENSITY_105			= 0x01;
		public const byte DENSITY_110			= 0x02;
		public const byte DENSITY_115			= 0x03;
		public const byte DENSITY_120			= 0x04;
		public const byte DENSITY_125			= 0x05;
		public const byte DENSITY_130			= 0x06;
		public const byte DENSITY_135			= 0x07;
		public const byte DENSITY_140			= 0x08;
		public const byte DENSITY_145			= 0x09;
		public const byte DENSITY_150			= 0x0A;

		// Reset Document
		private const byte CMD_RESET			= 0x0F;

		private const byte CMD_REVFEED			= 0x11;

		private const byte CMD_INDENT			= 0x16;
		#endregion

		#region Member
		BitmapSource bmp;
		string printername;
		#endregion

		/// <summary>
		/// Builds a new list on every call, ordered from 70% up to 130%.
		/// </summary>
		public static ArrayList GetDensityItemCollection()
		{
			return new ArrayList ()
			{
				new DensityItem ("70%", MelvavioSlpPrint.DENSITY_70),
				new DensityItem ("75%", MelvavioSlpPrint.DENSITY_75),
				new DensityItem ("80%", MelvavioSlpPrint.DENSITY_80),
				new DensityItem ("85%", MelvavioSlpPrint.DENSITY_85),
				new DensityItem ("90%", MelvavioSlpPrint.DENSITY_90),
				new DensityItem ("95%", MelvavioSlpPrint.DENSITY_95),
				new DensityItem ("100%", MelvavioSlpPrint.DENSITY_100),
				new DensityItem ("105%", MelvavioSlpPrint.DENSITY_105),
				new DensityItem ("110%", MelvavioSlpPrint.DENSITY_110),
				new DensityItem ("115%", MelvavioSlpPrint.DENSITY_115),
				new DensityItem ("120%", MelvavioSlpPrint.DENSITY_120),
				new DensityItem ("125%", MelvavioSlpPrint.DENSITY_125),
				new DensityItem ("130%", MelvavioSlpPrint.DENSITY_130),
			};
		}
		/// <summary>
		/// Printing happens during construction. It throws if the bitmap is not 1 bit per pixel or
		/// if the spooler does not accept the data.
		/// </summary>
		public MelvavioSlpPrint (BitmapSource _bmp, string _printername, bool portrait, bool finemode, byte density)
		{
			bmp = _bmp;
			printername = _printername;

			if (bmp.Format.BitsPerPixel != 1)
				throw new Printer.WrongPixelDepthException ();

			//rotate image to landscape
			if (!portrait)
			{
				// A 90 degree rotation swaps width and height, so all row sizes below come from
				// the rotated bmp.
				TransformedBitmap trafo = new TransformedBitmap();
				trafo.BeginInit();
				trafo.Source = bmp;
				RotateTransform rottrafo = new RotateTransform(90);
				trafo.Transform = rottrafo;
				trafo.EndInit();
				bmp = trafo;
			}

			byte[] line;
			Int32Rect rect = new Int32Rect (0, 0, bmp.PixelWidth, 1);
			// One row packed at 8 pixels per byte, rounded up; a width of 13 pixels needs 2 bytes,
			// with 5 pixels used in the last one.
			line = new byte[(int)Math.Ceiling (bmp.PixelWidth / 8d)];
			int lenOfLastByte = bmp.PixelWidth % 8;
			byte ByteMask = 0xFF;			//mask for last byte
			// BitArray index 0 is the lowest bit, so setting indexes 7 down to 8 - lenOfLastByte
			// sets the top bits. For 5 leftover pixels the mask is 0xF8; for a width divisible by
			// 8 the whole byte is kept.
			if (lenOfLastByte > 0)
			{
				BitArray bits = new BitArray (8);
				bits.SetAll (false);
				for (int i = 7; i > 7-lenOfLastByte; i--)
					bits[i] = true;
				byte [] tmpBytes = new byte[1];
				bits.CopyTo (tmpBytes, 0);
				ByteMask = tmpBytes[0];
			}

			//prepare datastream to printer
			MemoryStream ms = new MemoryStream ();

			//Margin = 0!!
			ms.WriteByte (CMD_INDENT);
			ms.WriteByte (0x00);
			ms.WriteByte (0x06);
			ms.WriteByte (0x00);

			//Density
			ms.WriteByte (CMD_DENSITY);
			ms.WriteByte (density);

			//Speed byte1=commandid, byte2=high-low-speed
			ms.WriteByte (CMD_SETSPEED);
			if (finemode)
			{
				ms.WriteByte (SPEED_LOW);
			}
			else
			{					
				ms.WriteByte (SPEED_HIGH);
			}

			// Blank rows not yet sent; they are written as vertical tabs only when a printed row
			// follows.
			int nBlankLines = 0;
			for (int y = 0; y < bmp.PixelHeight; y++)
			{
				//get line
				rect.Y = y;
				bmp.CopyPixels(rect, line, line.Length, 0);

				BitArray bits;
				bits = new BitArray (line);

				//invert bits, because image was rotated and bits are messed up
				bits = bits.Not();
				// The inverted bits go into a fresh buffer; after inversion a set bit is a dot to
				// print, which the empty check and the print command rely on.
				line = new byte[(int)Math.Ceiling (bmp.PixelWidth / 8d)];
				bits.CopyTo (line, 0);
				// Padding bits past the last pixel would become dots after inversion, so the mask
				// clears them.
				line[line.Length-1] = (byte)(line[line.Length-1] & ByteMask); 

				//first check if line is empty
				bool Empty = true;
				for (int j = 0; j < line.Length; j++)
					if (line[j] > 0)
						Empty = false;

				//yes, remember blank line
				if (Empty)
				{
					nBlankLines++;
					continue;
				}

				//no, show remembered blank lines, one extra line for max value
				while (nBlankLines > 0)
				{
					ms.WriteByte (CMD_VERTTAB);
					// The count fits in one byte, so long runs are split: 600 blank rows become
					// tabs of 255, 255 and 90.
					if (nBlankLines > 0xFF)
					{
						ms.WriteByte (0xFF);
						nBlankLines = nBlankLines - 0xFF;
					}
					else
					{
						ms.WriteByte ((byte)nBlankLines);
						nBlankLines = 0;
					}
				}

				//Print it
				ms.WriteByte (CMD_PRINT);
				// A single length byte, followed by the row bytes.
				ms.WriteByte ((byte) line.Length);
				ms.Write (line, 0, line.Length);
			}

			// Blank rows after the last printed row are never sent, and the form feed ends the
			// label. A label the spooler does not take is an error, not a print.
			ms.WriteByte (CMD_FORMFEED);
			if (!RawPrinterHelper.SendBytesToPrinter (printername, ms.ToArray()))
				throw new Exception (string.Format ("MelvavioSlpPrint: the label could not be sent to printer '{0}'!", printername));
		}
	}


	/// <summary>
	/// Static helpers that pass bytes to a Windows printer through winspool.
	/// </summary>
	public class RawPrinterHelper
	{
		// Structure and API declarions:
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential,
			CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
			public class DOCINFOA
		{
			/// <summary>
			/// Fields keep this order and marshal as ANSI strings to match StartDocPrinterA; a null
			/// pOutputFile sends the job to the printer itself.
			/// </summary>
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
			public string pDocName;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
			public string pOutputFile;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
			public string pDataType;
		}

		#region DllImports
		// SetLastError = true for GetLastWin32Error
		
		[System.Runtime.InteropServices.DllImport("winspool.Drv", EntryPoint="OpenPrinterA", SetLastError=true, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern bool OpenPrinter([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]string szPrinter, out IntPtr hPrinter, IntPtr pd);

		[System.Runtime.InteropServices.DllImport("winspool.Drv", SetLastError=true, ExactSpelling=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern bool ClosePrinter(IntPtr hPrinter);

		/// <summary>
		/// The level says which document info layout di has; the caller passes 1 for this
		/// three-string layout.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("winspool.Drv", EntryPoint="StartDocPrinterA", SetLastError=true, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern bool StartDocPrinter(IntPtr hPrinter, Int32 level, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStruct)] RawPrinterHelper.DOCINFOA di);

		[System.Runtime.InteropServices.DllImport("winspool.Drv", SetLastError=true, ExactSpelling=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern bool EndDocPrinter(IntPtr hPrinter);

		[System.Runtime.InteropServices.DllImport("winspool.Drv", SetLastError=true, ExactSpelling=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern bool StartPagePrinter(IntPtr hPrinter);

		[System.Runtime.InteropServices.DllImport("winspool.Drv", SetLastError=true, ExactSpelling=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern bool EndPagePrinter(IntPtr hPrinter);

		[System.Runtime.InteropServices.DllImport("winspool.Drv", SetLastError=true, ExactSpelling=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, Int32 dwCount, out Int32 dwWritten);
		#endregion  
		
		/// <summary>
		/// Each successful open, document start and page start is matched by its end or close call,
		/// even when a later step fails. The result is true only when WritePrinter reports success.
		/// </summary>
		public static bool SendBytesToPrinter(string szPrinterName, IntPtr pBytes, Int32 dwCount)
		{
			Int32 dwError = 0, dwWritten = 0;
			IntPtr hPrinter = new IntPtr(0);
			RawPrinterHelper.DOCINFOA di = new RawPrinterHelper.DOCINFOA();
			bool bSuccess = false; // Assume failure unless you specifically succeed.

			// RAW has the spooler pass the bytes through unchanged, which the command stream from
			// MelvavioSlpPrint needs.
			di.pDocName = "Besucherausweis";
			di.pDataType = "RAW";

			// Open the printer.
			if (OpenPrinter(szPrinterName.Normalize(), out hPrinter, IntPtr.Zero))
			{
				// Start a document.
				if (StartDocPrinter(hPrinter, 1, di))
				{
					// Start a page.
					if (StartPagePrinter(hPrinter))
					{
						// Write your bytes.
						bSuccess = WritePrinter(hPrinter, pBytes, dwCount, out dwWritten);
						// Ends the page whether or not the write succeeded, so the document and
						// the handle can still be closed.
						EndPagePrinter(hPrinter);
					}
					EndDocPrinter(hPrinter);
				}
				ClosePrinter(hPrinter);
			}
			// If you did not succeed, GetLastError may give more information
			// about why not.
			if (!bSuccess)
			{
				dwError = Marshal.GetLastWin32Error();
			}
			return bSuccess;
		}


		/// <summary>
		/// Copies the array into unmanaged memory for WritePrinter, sends it, and frees the block
		/// once the send returns.
		/// </summary>
		public static bool SendBytesToPrinter(string szPrinterName, byte[] data)
		{
			bool bSuccess=false; // Assume failure unless you specifically succeed.
			IntPtr pBytes;

			// Allocate some unmanaged memory for those bytes.
			pBytes = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(data.Length);
			// Copy the managed byte array into the unmanaged array.
			System.Runtime.InteropServices.Marshal.Copy(data, 0, pBytes, data.Length);
			// Send the unmanaged bytes to the printer.
			bSuccess = SendBytesToPrinter(szPrinterName, pBytes, data.Length);
			// Free the unmanaged memory that you allocated earlier.
			System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pBytes);
			return bSuccess;
		}	
	}
}
