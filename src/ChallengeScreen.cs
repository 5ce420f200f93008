/*
 * A "challenge" deep link makes the instance show its Content child, with the link argument in its
 * first Text; Awake must set instance before such a link runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeScreen : MonoBehaviour
{
	public static ChallengeScreen instance;
	public bool active;

	void Awake()
	{
		instance = this;
	}

	public static void RegisterDeeplinkHandlers()
	{
		DeepLinks.RegisterHandler("challenge", id => instance.Show(id));
	}

	void Show(string id)
	{
		active = true;
		Transform content = transform.Find("Content");
		content.gameObject.SetActive(true);
		content.GetComponentInChildren<Text>(true).text = id;
	}
}
