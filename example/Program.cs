// The start: loads the scene stand-in, runs frames and reads typed commands from standard input, one a line.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Frames run once before the first listing and again after each command that acts on the scene
	/// (click, tap, key, link), so its effects settle before the next line is read.
	/// </summary>
	const int FRAMES_AT_START = 30, FRAMES_AFTER_COMMAND = 12;

	public static void Main()
	{
		// Subscribed before the scene loads, so the event is logged even when it fires during
		// loading or the first frames.
		StartScreen.onEasterEggHatched += () => Host.Log("onEasterEggHatched");
		StartScene.Load();
		Host.Frames(FRAMES_AT_START);
		Show();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			if (words[0] == "quit")
				return;
			// If the log has not grown after a command other than show, the run reports that
			// nothing new happened.
			int seen = Host.log.Count;
			// Any exception, such as a missing argument or a number or KeyCode that fails to
			// parse, prints its message and the loop reads the next line.
			try
			{
				Execute(words);
				if (words[0] != "show" && Host.log.Count == seen)
					Console.WriteLine("(nothing new)");
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + e.Message);
			}
		}
	}

	static void Execute(string[] words)
	{
		switch (words[0])
		{
			case "click":
				// The path is taken relative to the object named Canvas, in the slash-separated
				// form that show prints.
				Transform t = GameObject.Find("Canvas").transform.Find(words[1]);
				Button button = t == null ? null : t.GetComponent<Button>();
				if (button == null)
					Console.WriteLine("! no button at " + words[1]);
				else if (!Host.Click(button))
					Console.WriteLine("! " + words[1] + " is hidden or disabled");
				break;
			case "tap":
				Host.Tap(float.Parse(words[1]), float.Parse(words[2]));
				break;
			case "key":
				Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				break;
			case "link":
				DeepLinks.HandleDeepLink(words[1]);
				break;
			case "frames":
				Host.Frames(int.Parse(words[1]));
				return;
			case "show":
				Show();
				return;
			default:
				Console.WriteLine("! commands: click <path>, tap <x> <y>, key <KeyCode>, link <url>, frames <n>, show, quit");
				return;
		}
		Host.Frames(FRAMES_AFTER_COMMAND);
	}

	// The active objects under the canvas, with their texts and buttons.
	static void Show()
	{
		Transform canvas = GameObject.Find("Canvas").transform;
		for (int i = 0; i < canvas.childCount; i++)
			Show(canvas.GetChild(i), canvas.GetChild(i).name);
	}

	/// <summary>
	/// An inactive object is skipped with its whole subtree, so an active child under it is not
	/// printed.
	/// </summary>
	static void Show(Transform t, string path)
	{
		if (!t.gameObject.activeSelf)
			return;
		Text text = t.GetComponent<Text>();
		Selectable button = t.GetComponent<Selectable>();
		Console.WriteLine(path + (text != null ? " \"" + text.text + "\"" : "") + (button == null ? "" : button.IsInteractable() ? " [button]" : " [button, disabled]"));
		for (int i = 0; i < t.childCount; i++)
			Show(t.GetChild(i), path + "/" + t.GetChild(i).name);
	}
}
