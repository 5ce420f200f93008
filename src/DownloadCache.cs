/*
 * Fetches text and images over HTTP through coroutines run on Global.instance, and keeps each
 * download as a file named by the caller or, for sprites, by a hash of the URL. Each cache read or
 * store marks the file used. With a maxFiles of zero or more, it then trims the least recently
 * used files down to that count. Expiry is only written by Store and reported by GetFileInfo.
 * FetchText always downloads; FetchCachedText only reads.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Files in one folder; a file's last-write time marks its last use, and with useExpiry a side
/// file in the ".expiry" subfolder holds its expiry.
/// </summary>
public class DownloadCache
{
	public class CacheFileInfo
	{
		public DateTime expiry;
	}

	readonly string folder;
	readonly string expiryFolder;
	readonly int maxFiles;
	readonly bool useExpiry;

	public DownloadCache(string folder, bool temporary, int maxFiles, bool useExpiry)
	{
		// temporary puts the folder under the temporary cache path; otherwise it goes under the
		// persistent data path.
		this.folder = Path.Combine(temporary ? Application.temporaryCachePath : Application.persistentDataPath, folder);
		expiryFolder = Path.Combine(this.folder, ".expiry");
		this.maxFiles = maxFiles;
		this.useExpiry = useExpiry;
	}

	public int FileCount
	{
		// Counts files only; the .expiry subfolder is a directory and is not among them.
		get { return FileNames.Length; }
	}

	public string[] FileNames
	{
		get { return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0]; }
	}

	public string GetPath(string name)
	{
		// Creates the folder on demand, so callers can write to the returned path at once.
		Directory.CreateDirectory(folder);
		return Path.Combine(folder, name);
	}

	public void SetFileUsed(string name)
	{
		string path = GetPath(name);
		if (File.Exists(path))
			File.SetLastWriteTimeUtc(path, DateTime.UtcNow);
		// A negative maxFiles means no limit.
		if (maxFiles < 0)
			return;
		var files = FileNames;
		if (files.Length <= maxFiles)
			return;
		// Oldest last-write time first. With maxFiles 2 and three files, only the oldest is
		// removed; with maxFiles 0, even the file just used is removed.
		Array.Sort(files, (a, b) => File.GetLastWriteTimeUtc(a).CompareTo(File.GetLastWriteTimeUtc(b)));
		for (int i = 0; i < files.Length - maxFiles; i++)
			RemoveFile(Path.GetFileName(files[i]));
	}

	public void RemoveFile(string name)
	{
		// Removes both the data file and its expiry side file; a missing one is skipped.
		foreach (string path in new[] { GetPath(name), Path.Combine(expiryFolder, name) })
		{
			if (File.Exists(path))
				File.Delete(path);
		}
	}

	public CacheFileInfo GetFileInfo(string name)
	{
		if (!File.Exists(GetPath(name)))
			return null;
		var info = new CacheFileInfo();
		// Without useExpiry a file never expires. With it, a missing side file reads as already
		// expired (MinValue).
		info.expiry = DateTime.MaxValue;
		if (useExpiry)
		{
			string side = Path.Combine(expiryFolder, name);
			// The side file holds UTC ticks as decimal text, written by Store; text that is not a
			// number throws from long.Parse.
			info.expiry = File.Exists(side) ? new DateTime(long.Parse(File.ReadAllText(side)), DateTimeKind.Utc) : DateTime.MinValue;
		}
		return info;
	}

	public void FetchCachedText(string name, Action<string> callback)
	{
		string path = GetPath(name);
		if (!File.Exists(path))
		{
			callback(null);
			return;
		}
		SetFileUsed(name);
		callback(File.ReadAllText(path));
	}

	public void FetchText(string name, string uri, Action<string> callback)
	{
		// The callback runs after the download ends. It gets null on any request error, and
		// nothing is stored then.
		Global.instance.StartCoroutine(Download(uri, delegate (WWW www) {
			if (www == null)
			{
				callback(null);
				return;
			}
			Store(name, www);
			callback(www.text);
		}));
	}

	public void FetchSprite(string url, Action<Sprite> callback)
	{
		string name;
		// The name is the MD5 of the URL's UTF-8 bytes in Base64Url, 22 characters, so equal URLs
		// share one file.
		using (var md5 = MD5.Create())
			name = Base64Url.Encode(md5.ComputeHash(Encoding.UTF8.GetBytes(url)));
		string path = GetPath(name);
		if (File.Exists(path))
		{
			SetFileUsed(name);
			callback(MakeSprite(File.ReadAllBytes(path)));
			return;
		}
		Global.instance.StartCoroutine(Download(url, delegate (WWW www) {
			if (www == null)
			{
				callback(null);
				return;
			}
			Store(name, www);
			callback(MakeSprite(www.bytes));
		}));
	}

	IEnumerator Download(string uri, Action<WWW> done)
	{
		var www = new WWW(uri);
		yield return www;
		// A non-empty error counts as failure and passes null.
		done(string.IsNullOrEmpty(www.error) ? www : null);
	}

	void Store(string name, WWW www)
	{
		File.WriteAllBytes(GetPath(name), www.bytes);
		if (useExpiry)
		{
			Directory.CreateDirectory(expiryFolder);
			// Expiry is now plus max-age; with no max-age it is now, so the file is due at once.
			File.WriteAllText(Path.Combine(expiryFolder, name), (DateTime.UtcNow.AddSeconds(MaxAge(www))).Ticks.ToString());
		}
		SetFileUsed(name);
	}

	// Cache-Control max-age in seconds, 0 when absent.
	static int MaxAge(WWW www)
	{
		string value;
		if (www.responseHeaders == null || !www.responseHeaders.TryGetValue("CACHE-CONTROL", out value))
			return 0;
		int at = value.IndexOf("max-age=", StringComparison.OrdinalIgnoreCase);
		if (at < 0)
			return 0;
		// Skips the 8 characters of "max-age=". For "public, max-age=600" the digits "600" give
		// 600; no digits, or too many for an int, give 0.
		at += 8;
		int end = at;
		while (end < value.Length && char.IsDigit(value[end]))
			end++;
		int seconds;
		return int.TryParse(value.Substring(at, end - at), out seconds) ? seconds : 0;
	}

	static Sprite MakeSprite(byte[] bytes)
	{
		// LoadImage replaces the 2×2 size with the image's own size; bytes it can't decode give
		// null.
		var texture = new Texture2D(2, 2);
		if (!texture.LoadImage(bytes))
			return null;
		return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}
}
