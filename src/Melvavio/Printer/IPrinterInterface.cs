using System.Windows;
using System.Collections;
using Melvavio.Besucherausweis;

namespace Melvavio.Printer
{
    /// <summary>
    /// Interface for any kind of Printer Driver, e.g. to any operating system
    /// You MUST provide a working implementation to your printer driver
    /// </summary>
    public interface IPrinterInterface
    {
        System.Collections.ArrayList GetPrinterList();

        bool OpenPrinter(string newprintername);

        Point GetPaperSize();

        bool ClosePrinter();

        System.Windows.Media.Imaging.BitmapSource GetImage();

        int GetDpi();

        int DotsToMM100(int v);

        int MM100ToDots(int v);

        /// <summary>
        /// This overload takes a double, for callers that hold fractional values.
        /// </summary>
        int MM100ToDots(double v);

        /// <summary>
        /// XmlTemplate passes the template's PrintWidth here, once for each parsed template.
        /// </summary>
        void SetCropWidth(double crop);

        int GetHardWareOffsetX();

        int GetHardWareOffsetY();

        void ClearPage();

        string GetSdkVersion();

        /// <summary>
        /// Measure the text size based on pose
        /// </summary>
        /// <param name="text">e.g.: "Schoen"</param>
        /// <param name="font">the MelvavioFont obj = PrinterFonts</param>
        Point GetTextSize(string text, MelvavioFont font);

        /// <param name="pos">Pose of the Line</param>
        /// <param name="size">e.g.:(Barcode) Height ig 100px</param>
        /// <param name="thickness">Thickness of the line</param>
        void DrawHLine(Point pos, Point size, int thickness);

        /// <summary>
        /// Add text to drawing
        /// </summary>
        /// <param name="pos">Pose of the Line</param>
        /// <param name="size">e.g.:(Barcode) Height ig 100px</param>
        /// <param name="papyfont">the MelvavioFont obj = PrinterFonts</param>
        /// <param name="text">e.g.: "Schoen"</param>
        void DrawText(Point pos, Point size, MelvavioFont papyfont, string text);
    }
}
