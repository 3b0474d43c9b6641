/*
 * Declares what a configuration provider offers: saving settings, reading and setting the printer
 * name, storage paths, file dialog values and localized text.
 */
using System.Windows;


namespace Melvavio.SlpVisitor
{
	/// <summary>
	/// interface for access to the application configuration
	/// </summary>
	public interface IConfigInterface
	{
		void saveConfig();
		/// <summary>
		/// Overload that takes an explicit file name.
		/// </summary>
		void saveConfig(string filename);
		string getPrinterName();
		void setPrinterName(string printername);
		string getTemplatesPath();
		string getImagesPath();
		string getDataPath();
		string getFileDialogFilter();
		string getFileExtension();
		string getText(string idx);
		void localizeResources(ResourceDictionary dict);
		void ShowUsage();
	}
}
