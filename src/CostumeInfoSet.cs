/// <summary>
/// A single shared set of 63 costume entries, labelled "Costume 0" to "Costume 62".
/// </summary>
public class CostumeInfoSet
{
	public static CostumeInfoSet instance = new CostumeInfoSet();

	public CostumeItemInfo[] data = new CostumeItemInfo[63];

	CostumeInfoSet()
	{
		for (int i = 0; i < data.Length; ++i)
		{
			data[i] = new CostumeItemInfo();
			data[i].label = "Costume " + i;
		}
	}
}
