/*
 * Label whose content is read and written as a string through Text.
 */
using System.Windows.Controls;

namespace Melvavio.Besucherausweis
{
	class TextLabel : System.Windows.Controls.Label
	{
		public TextLabel(string text)
		{
			Content = text;
		}


		public string Text
		{
			get
			{
				return Content.ToString();
			}
			set
			{
				Content = value;
			}
		}

	}
}
