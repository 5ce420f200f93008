/*
 * Wraps a dialog object whose children Title, Message, Icon and Buttons are found by name. The
 * button set is fixed at construction, and each button closes the PopupDialog with its own index
 * as the result. Show hides buttons beyond the labels given. The Popup overload translates its
 * texts and always shows the icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// Fills a PopupDialog's title, message, icon and buttons at show time.
public class DynamicDialog
{
	Transform root;
	PopupDialog popup;
	Button[] buttons;

	public bool active { get { return root.gameObject.activeSelf; } }

	public DynamicDialog(Transform root)
	{
		this.root = root;
		popup = root.GetComponent<PopupDialog>();
		Transform holder = root.Find("Buttons");
		buttons = new Button[holder.childCount];
		for (int i = 0; i < buttons.Length; i++)
		{
			// A copy for each pass of the loop, so each listener keeps its own index rather than
			// the final i.
			int result = i;
			buttons[i] = holder.GetChild(i).GetComponent<Button>();
			buttons[i].onClick.AddListener(() => popup.DismissWithResult(result));
		}
	}

	public void Show(string title, string message, Sprite icon, bool showIcon, Action<int> onClosed, params string[] buttonLabels)
	{
		root.Find("Title").GetComponent<Text>().text = title;
		root.Find("Message").GetComponent<Text>().text = message;
		Image iconImage = root.Find("Icon").GetComponent<Image>();
		iconImage.sprite = icon;
		iconImage.gameObject.SetActive(showIcon);
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].gameObject.SetActive(i < buttonLabels.Length);
			if (i < buttonLabels.Length)
				buttons[i].GetComponentInChildren<Text>(true).text = buttonLabels[i];
		}
		popup.Show(onClosed);
	}

	public void Show(DraranorMessages.Popup p)
	{
		string[] labels = new string[p.buttonLabels.Length];
		for (int i = 0; i < labels.Length; i++)
			labels[i] = DraranorMessages.Translate(p.buttonLabels[i]);
		Show(DraranorMessages.Translate(p.head), DraranorMessages.Translate(p.body), DraranorMessages.LoadIcon(p.icon), true, null, labels);
	}
}
