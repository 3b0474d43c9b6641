/*
 * Loads and saves the app settings (printer name and UI language) in an XML config file, picks the
 * data folder, and serves localized UI strings. The constructor's loadConfig finds or creates the
 * config file, and readConfig applies its language to the current thread before setTexte builds
 * the string table from that culture, so this order decides the language of all strings. Other
 * code reaches these features through IConfigInterface, whose explicit members forward to the
 * class's own methods. UiCultures holds the supported language codes and sets the thread cultures.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Globalization;
using System.Threading;
using System.Xml;
using System.IO;

namespace Melvavio.SlpVisitor
{
    public static class UiCultures
    {
        /// <summary>
        /// Keys are two-letter ISO codes and values are display names; HasLanguage tests the codes,
        /// GetLanguages returns the names.
        /// </summary>
        public static Hashtable LanguageTable = new Hashtable
        {
          { "de", "Deutsch" },
          { "en", "English" },
          { "fr", "French" },         
        };


        public static ICollection GetLanguages()
        {
            return LanguageTable.Values;
        }

        /// <summary>
        /// An empty code falls back to the installed UI language, e.g. "de" on a German system.
        /// Both formatting and UI culture are set, for the calling thread only; lang must not be
        /// null, and a name that CultureInfo does not know makes its constructor throw.
        /// </summary>
        public static void SetUiCulture(string lang)
        {
            if (lang.Length == 0 )
            {
                lang = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
            }
            Thread.CurrentThread.CurrentCulture = new CultureInfo(lang);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
        }

        public static bool HasLanguage(string lang)
        {
            return LanguageTable.ContainsKey(lang);
        }

    }

    public partial class ConfigClass : IConfigInterface
    {
        /// <summary>
        /// Display name and pattern separated by '|', the form the standard file dialogs expect.
        /// </summary>
        public readonly string FileDialogFilter = "SlpVisitor|*.slpvx";
        public readonly string FileExtension = "slpvx";

        /// <summary>
        /// Localized strings by key, built once by setTexte in the culture active at that moment.
        /// </summary>
        Hashtable Texte;
        string FileName;
        string PrinterName;
        string DataPath;
        /// <summary>
        /// Code taken from the config file or chosen in readConfig; written back by saveConfig.
        /// </summary>
        string Language;
        static public string GetAssemblyVersion()
        {
            return Utilities.MelvavioUtils.GetAssemblyVersion();
        }
        static public string GetAppVersionText()
        {
            return String.Format("SlpVisitor: {0}\n", GetAssemblyVersion());
        }

        /// <summary>
        /// loadConfig must run before setTexte: reading the config sets the thread's UI culture,
        /// which setTexte uses to choose the string language.
        /// </summary>
        public ConfigClass()
        {
            FileName = null;
            PrinterName = null;
            DataPath = null;
            loadConfig();

            setTexte();

        }

        private void setTexte()
        {
            Texte = new Hashtable();

           
 
            // Only "de", "fr" and "xx" have their own tables; every other culture, "en" included,
            // gets the English default.
            switch (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "de":
                    {
                        Texte["Name"]                       = "Name";
                        Texte["Firma"]                      = "Firma";
                        Texte["AskOverwrite"]               = "Die Datei existiert bereits.\nSoll sie überschrieben werden?";
                        Texte["MenuItemCopyHeader"]         = "In Zwischenablage kopieren";
                        Texte["MenuItemOpenDataFolderHeader"] = "Daten-Ordner öffnen";
                        Texte["FileNotFound"]               = "Datei nicht gefunden";
                        Texte["SmartLabelCreatorNotInstalled"] = "Smart Label Creator ist nicht korrekt installiert!";
                        Texte["DataFolder"]                 = "Daten-Ordner";
                        Texte["NoSLPInstalled"]             = "Keinen Smart Label Printer gefunden!\nBitte installieren Sie einen Smart Label Printer 650 oder 620.";

                        Texte["NoTemplate"]                 = "Es wurde keine Vorlage gefunden!\nBitte erstellen Sie erst eine Vorlage mit SlpVisitorDesigner.";

                        Texte["NoFilenameEntered"]          = "Es wurde kein Dateiname eingegeben!";

                        Texte["TabHeaderTemplate"]          = "Vorlage";
                        Texte["TabHeaderLayout"]            = "Layout";
                        Texte["TabHeaderItems"]             = "Einträge";
                        Texte["TabHeaderPreview"]           = "Vorschau";
                        Texte["TabHeaderSave"]              = "Speichern";
                        Texte["LabelFilename"]              = "Dateiname";
                        Texte["FeatureNotIncluded"]         = "Dieses Feature ist in der Basisversion nicht enthalten.";
                        Texte["ClickHereForInformation"]    = "Klicken Sie hier, um mehr Informationen zu erhalten.";
                    }
                    break;
                case "fr":
                    {
                        Texte["Name"]                       = "Nom";
                        Texte["Firma"]                      = "Firme";
                        Texte["AskOverwrite"]               = "Fichier déjà existant.\nVeuillez l'écrasez?";
                        Texte["MenuItemCopyHeader"]         = "Copier en presse-papiers";
                        Texte["MenuItemOpenDataFolderHeader"] = "Ouvrir un dossier de données";
                        Texte["FileNotFound"]               = "Fichier ne pas trouver";
                        Texte["SmartLabelCreatorNotInstalled"] = "Smart Label Creator n'est pas installé correctement";
                        Texte["DataFolder"]                 = "Dossier de données";
                        Texte["NoSLPInstalled"]             = "Smart Label Printer n'est pas trouvé! Merci d'installer un Smart Label Printer 650 ou 620.";

                        Texte["NoTemplate"]                 = "On n'a pas trouver un modèle! Merci de créer d'abord un modèle avec SlpVisitorDesign.";

                        Texte["NoFilenameEntered"]          = "Le fichier n'est pas nommé!";

                        Texte["TabHeaderTemplate"]          = "Modèle";
                        Texte["TabHeaderLayout"]            = "Maquette";
                        Texte["TabHeaderItems"]             = "Entrées";
                        Texte["TabHeaderPreview"]           = "Aperçu";
                        Texte["TabHeaderSave"]              = "Sauvegarder";
                        Texte["LabelFilename"]              = "Nom de Fichier";

                        Texte["FeatureNotIncluded"]         = "Cette facilité n'est pas inclue dans la version de base.";
                        Texte["ClickHereForInformation"]    = "Merci de cliquer ici pour obtenir plus des informations.";
                    }
                    break;
                case "xx":
                    {
                        Texte["Name"]                       = "";
                        Texte["Firma"]                      = "";
                        Texte["AskOverwrite"]               = "";
                        Texte["MenuItemCopyHeader"]         = "";
                        Texte["MenuItemOpenDataFolderHeader"] = "";
                        Texte["FileNotFound"]               = "";
                        Texte["SmartLabelCreatorNotInstalled"] = "";
                        Texte["DataFolder"]                 = "";
                        Texte["NoSLPInstalled"]             = "";

                        Texte["NoTemplate"]                 = "";

                        Texte["NoFilenameEntered"]          = "";

                        Texte["TabHeaderLayout"]            = "";
                        Texte["TabHeaderItems"]             = "";
                        Texte["TabHeaderPreview"]           = "";
                        Texte["TabHeaderSave"]              = "";
                        Texte["LabelFilename"]              = "";
                        Texte["FeatureNotIncluded"]         = "";
                        Texte["ClickHereForInformation"]    = "";
                    }
                    break;

                default:
                    {
                        Texte["Name"]                       = "Name";                 
                        Texte["Firma"]                      = "Company";
                        Texte["AskOverwrite"]               = "The file already exists.\nShould the file be overwritten?";
                        Texte["MenuItemCopyHeader"]         = "copy to clipboard";
                        Texte["MenuItemOpenDataFolderHeader"] = "open data folder";
                        Texte["FileNotFound"]               = "File not found";
                        Texte["SmartLabelCreatorNotInstalled"] = "Smart Label Creator not installed correctly!";
                        Texte["DataFolder"]                 = "data folder";
                        Texte["NoSLPInstalled"]             = "No Smart Label Printer found!\nPlease install a Smart Label Printer 650 or 620.";

                        Texte["NoTemplate"]                 = "No template found!\nPlease create a template with SlpVisitorDesigner first.";

                        Texte["NoFilenameEntered"]          = "File Name was not entered!";

                        Texte["TabHeaderTemplate"]          = "Template";
                        Texte["TabHeaderLayout"]            = "Layout";
                        Texte["TabHeaderItems"]             = "Items";
                        Texte["TabHeaderPreview"]           = "Preview";
                        Texte["TabHeaderSave"]              = "Save";
                        Texte["LabelFilename"]              = "File Name:";

                        Texte["FeatureNotIncluded"]         = "This feature is not included in the basic version.";
                        Texte["ClickHereForInformation"]    = "Click here for more information.";
                    }
                    break;

            }
        }

        private void localizeResources(ResourceDictionary dict)
        {
            // The keys are copied first because the dictionary is written while looping.
            foreach (object key in new ArrayList(dict.Keys))
            { 
                // Only resources whose key string matches a Texte key are replaced with the
                // localized string; all others keep their values from XAML.
                if(Texte.ContainsKey(key.ToString()))
                {
                    dict[key] = Texte[key.ToString()];
                }
            }
        }

        /// <summary>
        /// Needs FileName to point at an existing XML file with a PrinterName element; the first
        /// element of each tag name anywhere in the document is used. Ends by applying the language
        /// to the current thread.
        /// </summary>
        public void readConfig()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(FileName);
            PrinterName = doc.GetElementsByTagName("PrinterName")[0].InnerText;
            XmlNodeList lang = doc.GetElementsByTagName("Language");
            // A present Language element wins even when empty, and SetUiCulture turns an empty
            // value into the installed UI language.
            if( lang.Count > 0)
            {
                Language = lang[0].InnerText;
            }else if(UiCultures.HasLanguage(System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName )) {
                Language = System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
            }else
            {
                Language = "en";
            }
            UiCultures.SetUiCulture(Language);

        }

        public void saveConfig()
        {
            // The document is built in memory and copied to the file only once complete;
            // FileMode.Create replaces any existing file. The Version element is written but
            // readConfig does not read it.
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "  ";
            settings.Encoding = System.Text.Encoding.UTF8;

            XmlWriter wr = XmlWriter.Create(ms, settings);
            wr.WriteStartDocument();
            wr.WriteStartElement("SlpVisitorConfig");
            wr.WriteElementString("Version", GetAssemblyVersion());
            wr.WriteElementString("PrinterName", PrinterName);
            wr.WriteElementString("Language", Language);           
            wr.WriteEndElement();
            wr.WriteEndDocument();

            wr.Flush();
            wr.Close();

            ms.Position = 0;
            FileStream Datei = new System.IO.FileStream(FileName, System.IO.FileMode.Create);
            TextWriter DateiWriter = new StreamWriter(Datei);
            StreamReader mr = new StreamReader(ms);
            DateiWriter.Write(mr.ReadToEnd());
            DateiWriter.Flush();
            DateiWriter.Close();
        }

        public string getDataPath()
        {
            return DataPath;
        }

        /// <summary>
        /// Templates live directly in the data folder.
        /// </summary>
        public string getTemplatesPath()
        {
            return DataPath;
        }

        /// <summary>
        /// DataPath ends with a separator in both loadConfig branches, so "...\SlpVisitor\" gives
        /// "...\SlpVisitor\Images".
        /// </summary>
        public string getImagesPath()
        {
            return DataPath + "Images";
        }

        /// <summary>
        /// Three cases: a FileName already set is only checked for existence, not read; a
        /// Data\SlpVisitor.config under the working directory is used in place; otherwise the
        /// config lives in the shared public documents folder and is created there on first use.
        /// </summary>
        public void loadConfig()
        {
            if (FileName != null)
            {
                if (!File.Exists(FileName))
                {
                    throw new FileNotFoundException((string)Texte["FileNotFound"] , FileName);
                }
            }
            else
            {
                if (File.Exists("Data\\SlpVisitor.config"))
                {
                    FileName = "Data\\SlpVisitor.config";
                    readConfig();
                    // The path is the Data folder of the working directory, where the config file
                    // was found.
                    DataPath = System.IO.Path.GetFullPath("Data\\");

                }
                else
                {
                    // The documents folder shared by all users, with a SlpVisitor subfolder.
                    DataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\SlpVisitor\\";
                    FileName = DataPath + "SlpVisitor.config";
                    
                    if (!Directory.Exists(DataPath))
                    {
                        Directory.CreateDirectory(DataPath);
                        Directory.CreateDirectory(getTemplatesPath());
                    }
                    // On first use a config with the current field values is written and then read
                    // back, so this branch, like the one above, ends with readConfig having set
                    // the language.
                    if (!File.Exists(FileName))
                    {
                        saveConfig();
                    }
                    readConfig();
                }
            }
        }
        /// <summary>
        /// Also redirects every later saveConfig() call to the new path.
        /// </summary>
        public void saveConfig(string filename)
        {
            this.FileName = filename;
            saveConfig();
        }

        /// <summary>
        /// The basic version takes no command-line parameters; it shows its usage window instead.
        /// </summary>
        public void ShowUsage()
        {
            // Modal: returns only after the window is closed.
            new AskPapyrus(this).ShowDialog();
        }


        /// <summary>
        /// The explicit IConfigInterface members below forward to the class's own members;
        /// localizeResources is private and reachable from outside only through the interface.
        /// </summary>
        void IConfigInterface.saveConfig(string filename)
        {
            this.saveConfig(filename);
        }

        string IConfigInterface.getPrinterName()
        {
            return this.PrinterName;
        }

        string IConfigInterface.getTemplatesPath()
        {
            return this.getTemplatesPath();
        }

        string IConfigInterface.getDataPath()
        {
            return this.getDataPath();
        }

        string IConfigInterface.getImagesPath()
        {
            return this.getImagesPath();
        }

        string IConfigInterface.getFileDialogFilter()
        {
            return this.FileDialogFilter;
        }

        string IConfigInterface.getFileExtension()
        {
            return this.FileExtension;
        }

        void IConfigInterface.setPrinterName(string printername)
        {
            // Kept in memory only until the next saveConfig.
            this.PrinterName = printername;
         
        }

        string IConfigInterface.getText(string idx)
        {
            // An unknown key comes back unchanged, so getText("Foo") returns "Foo" and a missing
            // translation shows its key.
            if (!Texte.ContainsKey(idx))
            {
                return idx;
            }
            else
            {
                return (string)Texte[idx];
            }
        }

        void IConfigInterface.localizeResources( ResourceDictionary dict )
        {
            this.localizeResources(dict);
        }

        void IConfigInterface.ShowUsage()
        {
            this.ShowUsage();
        }
    }
}
