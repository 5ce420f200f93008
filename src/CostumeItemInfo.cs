/// <summary>
/// One costume entry; CostumeInfoSet sets only its label.
/// </summary>
public class CostumeItemInfo
{
	public string label;
}
