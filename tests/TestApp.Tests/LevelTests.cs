using System.Globalization;
using System.Xml.Linq;
using TestApp.Classes.Game.Enities;
using TestApp.Classes.Game.Enities.Custom;
using Xunit;

namespace TestApp.Tests;

public class LevelTests
{
	// Every level the pack screen offers is read the way MainGameScreen.LoadLevelFromXML reads it: entity types are found in
	// the game's assembly (Type.GetType), ids are list indexes, x and y are integers; a level has one meat and a floor.
	[Fact]
	public void EveryOfferedLevelLoads()
	{
		// Pack 1 files have no suffix, others do: pack 1 level 7 is "Level7.xml", pack 3 level 7
		// is "Level7.3.xml".
		string levels = Path.Combine(AppContext.BaseDirectory, "Assets", "Levels");
		for (int pack = 1; pack <= 13; pack++)
			for (int level = 1; level <= 25; level++)
			{
				XElement xml = XElement.Load(Path.Combine(levels, "Level" + level + (pack > 1 ? "." + pack : "") + ".xml"));
				// An unknown type name gives null here, and IsAssignableFrom(null) is false, so
				// the next check fails for it.
				List<Type> types = xml.Elements().Select(e => typeof(GameEntity).Assembly.GetType(e.Attribute("type").Value)).ToList();
				Assert.All(types, type => Assert.True(typeof(GameEntity).IsAssignableFrom(type)));
				Assert.Single(types, type => typeof(MeatEntity).IsAssignableFrom(type));
				Assert.Contains(types, type => type.Namespace.EndsWith("Metal"));
				// Ids must run 0, 1, 2 … in document order, with no gap or duplicate.
				Assert.Equal(Enumerable.Range(0, types.Count), xml.Elements().Select(e => int.Parse(e.Attribute("id").Value)));
				// Invariant parsing: "165.5" fails.
				Assert.All(xml.Elements(), e => int.Parse(e.Attribute("x").Value, CultureInfo.InvariantCulture));
				Assert.All(xml.Elements(), e => int.Parse(e.Attribute("y").Value, CultureInfo.InvariantCulture));
			}
	}
}
