using UnityEngine;
using UnityEngine.UI;

// Shows the first notification; tapping it runs its onTap and drops it unless it persists.
public class NotificationArea : MonoBehaviour
{
	Button button;
	Text label;
	DraranorMessages.Notification shown;

	void Awake()
	{
		button = GetComponentInChildren<Button>(true);
		label = button.GetComponentInChildren<Text>(true);
		button.onClick.AddListener(() => {
			DraranorMessages.Notification n = shown;
			if (n == null)
				return;
			if (n.onTap != null)
				n.onTap();
			if (!n.persist)
				DraranorMessages.RemoveNotification(n.id);
		});
	}

	void Update()
	{
		shown = DraranorMessages.notifications.Count > 0 ? DraranorMessages.notifications[0] : null;
		button.gameObject.SetActive(shown != null);
		if (shown != null)
			label.text = DraranorMessages.Translate(shown.title);
	}

	public void EnableInteraction(bool enable)
	{
		button.interactable = enable;
	}
}
