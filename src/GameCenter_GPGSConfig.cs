/*
 * A single shared table of three achievements keyed by name, each with an id from 0 to 2 and
 * gpgsID and gamecenterID strings numbered 1 to 3.
 */
using System.Collections.Generic;

public class GameCenter_GPGSConfig
{
	public class Achievement
	{
		public int id;
		public string gpgsID;
		public string gamecenterID;
	}

	public static GameCenter_GPGSConfig instance = new GameCenter_GPGSConfig();

	public Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

	GameCenter_GPGSConfig()
	{
		string[] names = { "first_run", "car_flip", "tree_hit" };
		for (int i = 0; i < names.Length; ++i)
		{
			var ach = new Achievement();
			ach.id = i;
			ach.gpgsID = "CgkI_placeholder_" + (i + 1);
			ach.gamecenterID = "gc_placeholder_" + (i + 1);
			achievements[names[i]] = ach;
		}
	}
}
