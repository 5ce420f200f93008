/*
 * Shows a pack's title and description at once; the image sprite is set whenever
 * PurchasePacks.LoadImage calls back.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackScreen : MonoBehaviour
{
	public Text titleLabel;
	public Text descriptionLabel;
	public Image image;

	public void Show(PurchasePacks.Pack pack)
	{
		gameObject.SetActive(true);
		titleLabel.text = pack.title;
		descriptionLabel.text = pack.description;
		PurchasePacks.LoadImage(pack, sprite => image.sprite = sprite);
	}
}
