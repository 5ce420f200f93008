/*
 * Exposes the last-awakened instance and its distance label to other code.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonScreen : MonoBehaviour
{
	public static CommonScreen instance;
	public Text distanceLabel;

	void Awake()
	{
		instance = this;
	}
}
