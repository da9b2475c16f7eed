/*
 * Holds shared level-select state in static fields: the default pack and level counts, the chosen
 * pack index and name, a show-levels flag, and a list of Pack records that each carry their own
 * level count, name and coming-soon flag.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using OpenTK.Graphics.ES11;
using Core.Classes.Render;
using Core.Classes.Platform;
using Core.Classes.Render.Assets.Transitions;

namespace Core.Classes.Game.Overlays
{
	public class LevelSelectMenuScreenBase : Overlay
	{
		public static int total_packs = 2;
		public static int total_levels = 25;
		public static int pack;
		public static string pack_name;

		public class Pack
		{
			public int total_levels;
			public string name;
			public bool coming_soon;
		}

		public static bool show_levels;
		public static List<Pack> packs;
		public LevelSelectMenuScreenBase ()
		{
		}
	}
}
