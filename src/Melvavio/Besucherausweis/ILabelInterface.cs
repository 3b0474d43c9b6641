using Melvavio.Printer;
using System.Windows;


namespace Melvavio.Besucherausweis
{
    /// <summary>
    /// a text field in the label with a variable text and an additioanl label in front of it
    /// </summary>
    public interface ILabelInterface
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
        /// gets the width of the label (because it has to me displayed in the prefered language
        /// </summary>
        int GetLabelWidth();

        /// <summary>
        /// sets the width of the label  (because it has to me displayed in the prefered language
        /// </summary>
        void SetLabelWidth(int width);

    }
}
