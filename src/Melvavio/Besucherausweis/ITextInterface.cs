using Melvavio.Printer;
using System.Windows;

namespace Melvavio.Besucherausweis
{
    /// <summary>
    /// a text field in the label which has a variable text and no label in front of it
    /// </summary>
    public interface ITextInterface
    {
        /// <summary>
        /// returns the label text
        /// </summary>
        string GetText();

        /// <summary>
        /// sets the label text
        /// </summary>
        void SetText(string text);

        /// <summary>
        /// gets the height of the text; the text is printed without regard for other fields, it just demands as much height as it needs + spacing
        /// </summary>
        double GetHeight();
    }
}
