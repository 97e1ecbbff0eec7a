using System;
using Microsoft.Xna.Framework;

namespace kitty
{
	public partial class Main : Game
	{
		/// <summary>
		/// Refreshes the text of row i of the editor's visual options: its label followed by the
		/// current value of the background setting that the row changes. Rows without a shown
		/// value keep the bare label.
		/// </summary>
		public void UpdateVisualMenu(int page, int i)
		{
			if (i < 0 || i >= visualoptions.Length || i >= visualoptions2.Length)
				return;
			string value = null;
			if (settinghardbg && i == visualoptions.Length - 1)
				value = customhardbg ? "Custom" : "Default";
			else if (page == 1)
			{
				switch (i)
				{
					case 0: value = (bg.groundtexnum + 1).ToString(); break;
					case 3: value = bg.fgtype.ToString(); break;
					case 4: value = (bg.fgtypecolor + 1).ToString(); break;
					case 5: value = bg.backgroundType.ToString(); break;
					case 6: value = bg.bgcurve.ToString(); break;
					case 7: value = (bg.bgpattern1 + 1).ToString(); break;
					case 8: value = bg.bgpattern2 < 0 ? "None" : (bg.bgpattern2 + 1).ToString(); break;
					case 9: value = bg.bgpatternscroll.ToString(); break;
					case 12: value = (bg.bgeffect + 1).ToString(); break;
					case 13: value = effecttexturenames[effecttextureorder[bg.editbgtexture1]]; break;
					case 14: value = effecttexturenames[effecttextureorder[bg.editbgtexture2]]; break;
					case 18: value = bg.midgroundtype.ToString(); break;
					case 23: value = bg.watercolor.ToString(); break;
					case 24: value = bg.lavacolor.ToString(); break;
					case 25: value = bg.acidcolor.ToString(); break;
				}
			}
			visualoptions2[i] = value == null ? visualoptions[i] : visualoptions[i] + ": " + value;
		}
	}
}
