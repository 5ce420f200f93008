/*
 * Holds one replay's id, data URL, player name, distance and rank, filled from a parsed JSON
 * dictionary. It turns the stored theme, vehicle and costume indices into display labels through
 * the game's info sets.
 */
using UnityEngine;
using System.Collections.Generic;

//Generic replay information that is required to be known by DraranorGhosts
public class ReplayMetaData
{
    public string id;
    public string dataURL;

    private int themeID;
    private int vehicleID;
    private int driverID;
    private int costumeID;

    public string name;
    public float distance;

    /// <summary>
    /// Zero-based position, where -1 means no rank was given; GetRank then returns an empty string.
    /// </summary>
    public int rank = -1;

    public ReplayMetaData()
    {
      
    }

    public void Parse(int r, Dictionary<string, object> scoreData)
    {
        rank = r;
        ParseMeta(scoreData);
    }
    public void ParseMeta(Dictionary<string, object> metaData)
    {
        // The _id, data, score, theme, vehicle, driver and costume keys are required, because the
        // dictionary indexer throws when one is missing. The user key is optional, and without it
        // name keeps its previous value.
        id = metaData["_id"] as string;
        dataURL = metaData["data"] as string;
        if (metaData.ContainsKey("user"))
        {
            Dictionary<string, object> userData = metaData["user"] as Dictionary<string, object>;
            name = userData["name"] as string;
        }
        // The score is divided by 1000 and truncated to a whole number, so 12345 becomes 12.
        distance = (int)(System.Convert.ToInt32(metaData["score"]) / 1000.0f);
        themeID = System.Convert.ToInt32(metaData["theme"]);
        vehicleID = System.Convert.ToInt32(metaData["vehicle"]);
        driverID = System.Convert.ToInt32(metaData["driver"]);
        costumeID = System.Convert.ToInt32(metaData["costume"]);
    }

    public string GetName()
    {
        return name;
    }

    public string GetDistance()
    {
        return distance.ToString() + "m";
    }

    public string GetRank()
    {
        // Shown one-based, so rank 0 reads "1.".
        return rank >= 0 ? (rank + 1).ToString() + "." : string.Empty;
    }

    public string GetVehicle()
    {
        VehicleInfo vehicle = VehicleInfoSet.instance.data[vehicleID];
        return vehicle.label;
    }

    public string GetCostume()
    {
        CostumeItemInfo costume = CostumeInfoSet.instance.data[costumeID];
        return costume.label;
    }

    public string GetTheme()
    {
        // A theme id of -1 is shown as Random instead of indexing the theme set.
        if (themeID == -1)
        {
            return "Random";
        }

        ThemeInfo theme = ThemeInfoSet.instance.data[themeID];
        return Translation.Get(theme.themeUIname);
    }

 
}
