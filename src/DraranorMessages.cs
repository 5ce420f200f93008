/*
 * Shared message state. Notifications are kept in a static list keyed by id, and popups go
 * straight to any showPopup subscribers. Texts and icons use prefixes that Translate and LoadIcon
 * resolve.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class DraranorMessages
{
	public struct Icon
	{
		public string url;
		public bool sdf;
		public Color color;
	}

	public class Notification
	{
		public string id;
		public string title;
		public string sub;
		public Icon icon;
		public bool persist;
		public Action onTap;
	}

	public class Popup
	{
		public string head;
		public string body;
		public Icon icon;
		public string[] buttonLabels;
	}

	public static List<Notification> notifications = new List<Notification>();
	public static event Action<Popup> showPopup;

	public static void AddNotification(Notification notification)
	{
		// An id already listed is replaced in place and keeps its position; a new id goes to the
		// end.
		int i = notifications.FindIndex(n => n.id == notification.id);
		if (i >= 0)
			notifications[i] = notification;
		else
			notifications.Add(notification);
	}

	public static void RemoveNotification(string id)
	{
		notifications.RemoveAll(n => n.id == id);
	}

	public static void ShowPopup(Popup popup)
	{
		// With no subscriber, the popup is dropped.
		if (showPopup != null)
			showPopup(popup);
	}

	// "t9n:key" is a translation key.
	public static string Translate(string text)
	{
		return text != null && text.StartsWith("t9n:") ? Translation.Get(text.Substring(4)) : text;
	}

	// "res:path" is a Resources path.
	public static Sprite LoadIcon(Icon icon)
	{
		// Any other url, or a null one, gives null.
		return icon.url != null && icon.url.StartsWith("res:") ? Resources.Load<Sprite>(icon.url.Substring(4)) : null;
	}
}
