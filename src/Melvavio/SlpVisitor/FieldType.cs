using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging; // for BitmapSource
using System.Windows; // for Point
using System.IO; // for Directory.GetFiles()
using Melvavio.Printer;

namespace Melvavio.SlpVisitor
{
    /// <summary>
    /// all fields that can be written by Papyrus
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// Text is 0, the default value. XmlTemplate registers only Text and Label.
        /// </summary>
        Text, // no variable element, just text from xml-template or variable text from SED
        Label, // variable label element
        List, // variable text element
        Barcode, // variable barcode element
        Logo, // variable logo element
        Date, // variable date element
    };
}
