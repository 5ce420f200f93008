using System;
using System.Collections.Generic;

// Links that opened the app wait here until the start screen runs them.
public static class DeepLinks
{
	public static string deeplinkProtocol;
	static Dictionary<string, Action<string>> handlers = new Dictionary<string, Action<string>>();
	static List<string> pending = new List<string>();

	public static void RegisterHandler(string name, Action<string> handler)
	{
		handlers[name] = handler;
	}

	public static void HandleDeepLink(string url)
	{
		pending.Add(url);
	}

	// Runs "<protocol>://name/argument" links through their handlers; others are dropped.
	public static void DoDeepPendingDeeplinks()
	{
		string[] urls = pending.ToArray();
		pending.Clear();
		string prefix = deeplinkProtocol + "://";
		foreach (string url in urls)
		{
			if (!url.StartsWith(prefix, StringComparison.Ordinal))
				continue;
			string path = url.Substring(prefix.Length);
			int slash = path.IndexOf('/');
			Action<string> handler;
			if (handlers.TryGetValue(slash < 0 ? path : path.Substring(0, slash), out handler))
				handler(slash < 0 ? "" : path.Substring(slash + 1));
		}
	}
}
