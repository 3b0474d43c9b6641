/*
 * Carries a font and its text control together as the data of a font-change event.
 */
using System;

namespace Melvavio.Besucherausweis
{
	public class FontChangedEventArgs: EventArgs
	{
		public MelvavioFont papyfont;
		public TextControlWithFont textbox;
		public FontChangedEventArgs(MelvavioFont pf, TextControlWithFont tb)
		{
			papyfont = pf;
			textbox = tb;
		}
	}
}
