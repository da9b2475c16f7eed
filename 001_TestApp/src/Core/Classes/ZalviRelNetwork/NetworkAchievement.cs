/*
 * Plain data holder: an achievement's id, texts, points, nullable earned time, two ints.
 */
using System;

namespace Core.Classes.ZalviRelNetwork
{
	public class NetworkAchievement
	{
		public string id;
		public string name;
		public string description;
		public int points;
		public DateTime? earned;
		public int total;
		public int num;
	}
}
