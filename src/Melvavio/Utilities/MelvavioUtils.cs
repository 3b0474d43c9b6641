using System;
using System.Linq;
using System.IO;
using System.Resources;
using System.Collections;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows;

namespace Melvavio.Utilities
{
    /// <summary>
    /// collection of static helper functions
    /// </summary>
    public class MelvavioUtils
    {
        /// <summary>
        /// creates a stream from a given string
        /// </summary>
        /// <param name="s">input string</param>
        /// <returns>created stream</returns>
        public static Stream GenerateStreamFromString(string s)
        {
            // The writer is left open on purpose, because disposing it would also close the
            // stream. StreamWriter writes UTF-8 without a byte order mark by default.
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            // The stream is rewound so the caller reads from the first byte.
            stream.Position = 0;

            return stream;
        }

        /// <summary>
        /// returns the version of the assembly
        /// </summary>
        public static string GetAssemblyVersion()
        {
            Assembly a = Assembly.GetExecutingAssembly();
            return a.GetName().Version.ToString();
        }

        /// <summary>
        /// returns a string array of all available resources a.k.a. *.xml-templates
        /// </summary>
        public static string[] GetResourceNames()
        {
            // XML-Resourcen lesen
            Assembly a = System.Reflection.Assembly.GetEntryAssembly();
            // WPF compiles resource items into "<AssemblyName>.g.resources" inside the entry
            // assembly, which is not always this one.
            string resname = a.GetName().Name + ".g.resources";
            using (Stream stream = a.GetManifestResourceStream(resname))
            {
                using (ResourceReader reader = new ResourceReader(stream))
                {
                    // ToArray runs inside the using blocks, so the reader is enumerated before it
                    // is disposed.
                    return (from e in reader.Cast<DictionaryEntry>() select (string)e.Key).ToArray();
                }
            }
        }

        /// <summary>
        /// Crops the BitmapSource to the input corner points
        /// </summary>
        /// <param name="bmpsrc">BitmapSource to crop</param>
        /// <param name="CropRect">Crop Rect corner points</param>
        /// <returns>cropped Bitmap</returns>
        public static BitmapSource CropBitmapSource(BitmapSource bmpsrc, Int32Rect CropRect)
        {
            return new CroppedBitmap(bmpsrc, CropRect);
        }
    }
}
