using System;

namespace Melvavio.Printer
{
	/// <summary>
	/// The exception that is thrown when the printer is not open. 
	/// </summary>
	class PrinterNotOpenException : System.ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:PrinterNotOpenException"/>
		///     class.
		/// </summary>
		public PrinterNotOpenException() { }
	}


	/// <summary>
	/// Thrown when an image does not have the pixel depth the printer code expects.
	/// </summary>
	class WrongPixelDepthException : System.ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:WrongPixelDepthException"/>
		///     class.
		/// </summary>
		public WrongPixelDepthException() { }
	}

}
