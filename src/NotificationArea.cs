using UnityEngine;
using UnityEngine.UI;

// Shows each notification, in the order added, on a button of its own; tapping one runs its onTap and drops it unless it persists.
public class NotificationArea : MonoBehaviour
{
	Button[] buttons;
	Text[] labels;
	DraranorMessages.Notification[] shown;

	void Awake()
	{
		buttons = GetComponentsInChildren<Button>(true);
		labels = new Text[buttons.Length];
		shown = new DraranorMessages.Notification[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			int index = i;
			labels[i] = buttons[i].GetComponentInChildren<Text>(true);
			buttons[i].onClick.AddListener(() => {
				DraranorMessages.Notification n = shown[index];
				if (n == null)
					return;
				if (n.onTap != null)
					n.onTap();
				if (!n.persist)
					DraranorMessages.RemoveNotification(n.id);
			});
		}
	}

	void Update()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			shown[i] = i < DraranorMessages.notifications.Count ? DraranorMessages.notifications[i] : null;
			buttons[i].gameObject.SetActive(shown[i] != null);
			if (shown[i] != null)
				labels[i].text = DraranorMessages.Translate(shown[i].title);
		}
	}

	public void EnableInteraction(bool enable)
	{
		foreach (Button button in buttons)
			button.interactable = enable;
	}
}
