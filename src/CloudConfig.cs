/*
 * Loads a signed JSON configuration that supplies service URLs and share text, keeping one shared
 * instance in memory and a copy in a download cache. GetCurrent returns the in-memory instance
 * while it has not expired; otherwise it tries the cached file on disk, then the remote URL. The
 * other static methods all go through GetCurrent before reading fields. Each instance is parsed
 * once in its constructor into readonly fields, URL templates are filled by replacing ${...}
 * placeholders, and a user id is fetched only when a template needs one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public class CloudConfig
{
	#region Static interface

	const string DEFAULT_MAIN_URI = "https://config.example/faily-rider/master.json";
	const string DOWNLOAD_CACHE_NAME = "config";
	const string MASTER_CACHEFILE_NAME = "master";
	const string UPDATE_CACHEFILE_NAME = "update";
	const string USER_CACHEFILE_NAME = "user_id";

	/// <summary>
	/// Created on the first GetCurrent call. The constructor and GetUserId both read it, so they
	/// depend on GetCurrent having run first.
	/// </summary>
	static DownloadCache configCache = null;
	static CloudConfig current = null;
	/// <summary>
	/// Shared by every instance once fetched, so later GetUserId calls answer from memory.
	/// </summary>
	static string user_id = null;

	public static void GetCurrent(Action<CloudConfig> callback)
	{
		if (configCache == null)
		{
			configCache = new DownloadCache(DOWNLOAD_CACHE_NAME, false, -1, true);
		}

		if (current != null)
		{
			if (!current.HasExpired())
				callback(current);
			else
				Refresh(callback);
			return;
		}

		// Fetch from disk
		configCache.FetchCachedText(MASTER_CACHEFILE_NAME, delegate (string txt) {
			// A valid disk copy becomes current and GetCurrent runs again, so its expiry is still
			// checked. An unreadable or invalid copy falls through to a remote fetch.
			if (txt != null)
			{
				var cfg = new CloudConfig(txt);
				if (cfg.valid)
				{
					current = cfg;
					GetCurrent(callback);
					return;
				}
			}

			Refresh(callback);
		});
	}

	static void Refresh(Action<CloudConfig> callback)
	{
		// Fetch from remote
		var uri = DEFAULT_MAIN_URI;
		// A loaded config may name its own master URI, which then replaces the default for later
		// refreshes.
		if (current != null && current.uri != null)
			uri = current.uri;

		configCache.FetchText(MASTER_CACHEFILE_NAME, uri, delegate(string txt) {
			if (txt != null)
			{
				var cfg = new CloudConfig(txt);
				if (cfg.valid)
					current = cfg;
			}
			
			// Runs even when the fetch or parse fails, handing back the previous config, which may
			// be null.
			callback(current);
		});
	}

	/// <summary>
	/// Resolves to true when updateRequired is the literal "true", or when the fetched file is
	/// "true" or a JSON list that does not contain this build. For example, with the list ["1.2",
	/// "Android 1.3"], version 1.3 on Android matches the second entry and resolves to false. A
	/// missing config or URI, a "false" or null response, non-list JSON and parse errors all
	/// resolve to false.
	/// </summary>
	public static void CheckUpdateRequired(Action<bool> shouldUpdate)
	{
		GetCurrent(delegate(CloudConfig cfg) {
			if (cfg == null || string.IsNullOrEmpty(cfg.updateRequiredUri))
			{
				shouldUpdate(false);
				return;
			}

			// Short circuit
			if (cfg.updateRequiredUri == "true")
			{
				shouldUpdate(true);
				return;
			}

			configCache.FetchText(UPDATE_CACHEFILE_NAME, cfg.updateRequiredUri, delegate(string txt) {
				if (txt == null || txt == "false")
				{
					shouldUpdate(false);
					return;
				}
				else if (txt == "true")
				{
					shouldUpdate(true);
					return;
				}

				try
				{
					var allowedVersions = Json.Deserialize(txt) as List<object>;
					if (allowedVersions != null)
					{
						var versions = allowedVersions.ConvertAll(delegate(object obj) { return obj.ToString(); });

						if (versions.Contains(Application.version))
						{
							shouldUpdate(false);
						}
						else if (versions.Contains(Application.platform + " " + Application.version))
						{
							shouldUpdate(false);
						}
						else
						{
							shouldUpdate(true);
						}
						return;
					}
				}
				catch
				{
					// Just move on
				}

				shouldUpdate(false);
			});
		});
	}

	public static void GetReplaySubmitAvailable(Action<bool> canSubmit)
	{
		GetCurrent(delegate(CloudConfig cfg) {
			// Submission is off when the config or its URI is missing, or when the URI is the
			// literal "false".
			canSubmit(cfg != null && !string.IsNullOrEmpty(cfg.replaySubmitUri) && cfg.replaySubmitUri != "false");
		});
	}

	public static void GetReplaySubmitUri(int length, byte[] md5_raw, Action<string> callback)
	{
		GetCurrent(delegate(CloudConfig cfg) {
			if (cfg == null)
			{
				callback(null);
				return;
			}

			// The user id is looked up only when the template contains ${user_id}. Otherwise null
			// is passed and nothing needs replacing.
			if (!cfg.replaySubmitRequiresUserId)
			{
				callback(cfg.GetReplaySubmitUri(null, length, md5_raw));
				return;
			}
			
			cfg.GetUserId(delegate (string uid) {
				callback(cfg.GetReplaySubmitUri(uid, length, md5_raw));
			});
		});
	}

	public static void GetReplayFetchUri(string replay_id, Action<string> callback)
	{
		GetCurrent(delegate(CloudConfig cfg) {
			if (cfg == null)
			{
				callback(null);
				return;
			}

			if (!cfg.replayFetchRequiresUserId)
			{
				callback(cfg.GetReplayFetchUri(null, replay_id));
				return;
			}

			cfg.GetUserId(delegate (string uid) {
				callback(cfg.GetReplayFetchUri(uid, replay_id));
			});
		});
	}

	public static string GetImageShareText()
	{
		if (current != null)
			return current.imageShareText;
		return null;
	}

	#endregion // Static interface

	/// <summary>
	/// Stays false unless the text passed DraranorKey.GetVerifiedString and parsed as a JSON
	/// object. When it is false, the other fields keep their null or false defaults.
	/// </summary>
	public readonly bool valid;
	public readonly string uri;
	public readonly string updateRequiredUri;
	public readonly string replaySubmitUri;
	public readonly string replayFetchUri;
	public readonly bool replaySubmitRequiresUserId;
	public readonly bool replayFetchRequiresUserId;
	public readonly string userIdUri;
	public readonly string imageShareText;
	DateTime expiry;

	public CloudConfig(string txt)
	{
		txt = DraranorKey.GetVerifiedString(txt);
		if (txt == null)
			return;

		var obj = Json.Deserialize(txt) as Dictionary<string, object>;
		if (obj == null)
			return;

		valid = true;

		object val;
		if (obj.TryGetValue("uri", out val))
		{
			// A value that is present but not a string becomes null through the as cast; the same
			// holds for the keys below.
			uri = val as string;
		}
		if (obj.TryGetValue("updateRequired", out val))
		{
			updateRequiredUri = val as string;
		}
		if (obj.TryGetValue("replaySubmit", out val))
		{
			replaySubmitUri = val as string;
		}
		if (obj.TryGetValue("replayFetch", out val))
		{
			replayFetchUri = val as string;
		}
		if (obj.TryGetValue("getUserId", out val))
		{
			userIdUri = val as string;
		}
		if (obj.TryGetValue("imageShareText", out val))
		{
			imageShareText = val as string;
		}

		// These flags decide whether the static URI getters look up a user id before filling the
		// template.
		replaySubmitRequiresUserId = (replaySubmitUri != null) && (replaySubmitUri.Contains("${user_id}"));
		replayFetchRequiresUserId = (replayFetchUri != null) && (replayFetchUri.Contains("${user_id}"));

		// Expiry comes from the master cache file's metadata. Without it, expiry keeps DateTime's
		// default minimum value, so HasExpired is true at once and the next GetCurrent refreshes.
		var fileInfo = configCache.GetFileInfo(MASTER_CACHEFILE_NAME);
		if (fileInfo != null)
			expiry = fileInfo.expiry;
	}

	/// <summary>
	/// Reads the shared current instance's expiry rather than this instance's. GetCurrent only
	/// calls it on current, so the two are the same there.
	/// </summary>
	bool HasExpired()
	{
		return DateTime.UtcNow >= current.expiry;
	}

	/// <summary>
	/// Fills each placeholder in turn, with a null uid becoming an empty string. For example, the
	/// template "submit/${user_id}/${length}" with no id and length 512 gives "submit//512".
	/// </summary>
	string GetReplaySubmitUri(string uid, int length, byte[] md5_raw)
	{
		if (replaySubmitUri == null)
			return null;

		var md5 = Base64Url.Encode(md5_raw);

		return replaySubmitUri
			.Replace("${user_id}", uid ?? string.Empty)
			.Replace("${length}", length.ToString())
			.Replace("${md5}", md5);
	}

	string GetReplayFetchUri(string uid, string replay_id)
	{
		if (replayFetchUri == null)
			return null;

		return replayFetchUri
			.Replace("${user_id}", uid ?? string.Empty)
			.Replace("${replay_id}", replay_id);
	}

	/// <summary>
	/// Resolves the id from memory first, then the cached user_id file, then the getUserId
	/// template. If none of these applies, the callback receives null.
	/// </summary>
	public void GetUserId(Action<string> callback)
	{
		// Return in-memory value
		if (!string.IsNullOrEmpty(user_id))
		{
			callback(user_id);
			return;
		}

		// Return on-disk cached value
		configCache.FetchCachedText(USER_CACHEFILE_NAME, delegate(string txt) {
			if (txt != null)
			{
				user_id = txt;
				callback(user_id);
				return;
			}

			if (string.IsNullOrEmpty(userIdUri))
			{
				callback(null);
				return;
			}

			// Return a new remote value
			var uri = userIdUri
				.Replace("${device_id}", WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier))
				.Replace("${country_code}", WWW.EscapeURL(DraranorLocale.GetCountryCode()));

			configCache.FetchText(USER_CACHEFILE_NAME, uri, delegate (string fetchedId) {
				// The fetched value is stored as it is. If the fetch yields null, user_id stays
				// empty and the next call tries the disk and remote again.
				user_id = fetchedId;
				callback(user_id);
			});
		});
	}
}
