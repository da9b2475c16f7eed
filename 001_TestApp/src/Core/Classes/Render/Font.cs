/*
 * Lays text out as glyph sprites and wraps it to a width using the same per-character advances, so
 * a wrapped line fits when drawn. AppendFont adds one glyph set at a time. Characters already
 * present keep their first definition, and the line height becomes the largest of all the sets. A
 * set's atlas entry must be in GameRoot.textures before the set is appended, because each glyph's
 * rectangle is cut from it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Render.Assets;

namespace Core.Classes.Render
{
	//a font merged from glyph sets: set <name> is Fonts/<name>.fnt (BMFont text: "common lineHeight=..", one "char id=.. x=.. y=.. width=.. height=.. xoffset=.. yoffset=.. xadvance=.." a glyph) over the atlas entry fonts/<name>
	public class Font
	{
		private class Glyph
		{
			public AtlasTexture texture;
			public int xoffset;
			public int yoffset;
			public int xadvance;
		}

		public string name;
		public int border;
		public int shadow_border;
		private int line_height;
		private Dictionary<char, Glyph> glyphs = new Dictionary<char, Glyph>();

		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
			AppendFont(name);
		}

		public void AppendFont(string glyph_set)
		{
			AtlasTexture page = GameRoot.textures["fonts/" + glyph_set];
			using (StreamReader reader = new StreamReader(PlatformFunctions.OpenStream("Fonts/" + glyph_set + ".fnt")))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					Dictionary<string, int> values = new Dictionary<string, int>();
					string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					foreach (string part in parts)
					{
						string[] pair = part.Split('=');
						int value;
						// Keeps only key=value parts with an integer value; bare words and
						// non-numeric values such as quoted names are dropped.
						if (pair.Length == 2 && int.TryParse(pair[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
							values[pair[0]] = value;
					}
					if (parts.Length > 0 && parts[0] == "common")
						line_height = Math.Max(line_height, values["lineHeight"]);
					else if (parts.Length > 0 && parts[0] == "char" && !glyphs.ContainsKey((char)values["id"]))
						glyphs[(char)values["id"]] = new Glyph()
						{
							texture = new AtlasTexture(new Rectangle(page.Rectangle.X + values["x"], page.Rectangle.Y + values["y"], values["width"], values["height"]), page.TextureInstance),
							xoffset = values["xoffset"],
							yoffset = values["yoffset"],
							xadvance = values["xadvance"]
						};
				}
			}
		}

		private int Advance(char c)
		{
			Glyph glyph;
			// An unknown character takes the advance of '?', then of space, else 0, so text with
			// missing glyphs keeps its spacing.
			if (glyphs.TryGetValue(c, out glyph) || glyphs.TryGetValue('?', out glyph) || glyphs.TryGetValue(' ', out glyph))
				return glyph.xadvance;
			return 0;
		}

		private int LineWidth(string line)
		{
			int width = 0;
			foreach (char c in line)
				width += Advance(c);
			return width;
		}

		public FontInstance Create(string text, Vector2 position, Asset.RenderAlign align = Asset.RenderAlign.Left)
		{
			FontInstance instance = new FontInstance() { font = this, objects = new List<GameRenderObject>(), height = line_height };
			float y = position.Y;
			foreach (string line in text.Split('\n'))
			{
				int width = LineWidth(line);
				instance.width = Math.Max(instance.width, width);
				// Uses integer halving: a 101-wide line centred at x 200 starts at 150.
				float x = position.X - (align == Asset.RenderAlign.Center ? width / 2 : (align == Asset.RenderAlign.Right ? width : 0));
				foreach (char c in line)
				{
					Glyph glyph;
					// Zero-sized glyphs and unknown characters add no sprite but still advance x.
					if (glyphs.TryGetValue(c, out glyph) && glyph.texture.Width > 0 && glyph.texture.Height > 0)
						instance.objects.Add(new GameRenderObject() { texture = glyph.texture, Position = new Vector2(x + glyph.xoffset, y + glyph.yoffset) });
					x += Advance(c);
				}
				y += line_height;
			}
			return instance;
		}

		public string WrapText(string text, int width)
		{
			List<string> lines = new List<string>();
			foreach (string paragraph in text.Split('\n'))
			{
				string line = null;
				foreach (string word in paragraph.Split(' '))
				{
					// Greedy fill: a word starts a new line once adding it would pass the width,
					// and a single word wider than the width still gets a line of its own.
					if (line != null && LineWidth(line + " " + word) > width)
					{
						lines.Add(line);
						line = word;
					}
					else
						line = line == null ? word : line + " " + word;
				}
				// An empty paragraph yields one empty line, so blank lines survive wrapping.
				lines.Add(line);
			}
			return string.Join("\n", lines);
		}
	}

	public class FontInstance
	{
		public Font font;
		public List<GameRenderObject> objects;
		/// <summary>
		/// Width of the widest line, in advance units.
		/// </summary>
		public int width;
		//the height of one line
		public int height;

		public void move(Vector2 offset)
		{
			foreach (GameRenderObject render_object in objects)
				render_object.Position += offset;
		}
	}
}
