/*
 * Declares read access to printer settings: fine mode, density, font table and printer name.
 */
using System.Collections;
using Melvavio.Slp;

namespace Melvavio.SlpVisitor
{
	public interface ISettings
	{
		bool GetFineMode();
		DensityItem GetDensity();
		Hashtable GetFonts();
		string GetPrinter();
	}
}
