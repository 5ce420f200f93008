/*
 * Keeps a static registry of purchasable packs read from signed files in a download cache. Each
 * file is a 256-byte RSA signature followed by a UTF-8 JSON payload; ParsePack splits them, checks
 * the signature with Verify and fills a Pack. AddPack and RemovePack keep two indexes in step:
 * packs keyed by pack product ID, and itemsInPacks mapping each bundled item ID to the packs that
 * contain it. LoadAllFromCache creates itemsInPacks, so it must run before AddPack, RemovePack or
 * lookups by bundled item.
 */
using System;
using System.IO;
using System.Collections.Generic;
using MiniJSON;
using System.Security.Cryptography;
using UnityEngine;

public class PurchasePacks
{
	public class Pack
	{
		public string productID;
		public string[] productIDs;

		private DateTime validFrom;
		private DateTime validTo;
		private bool usingDate = false;

		public string title;
		public string description;
		public string spriteUrl;
		public byte[] raw;

		public Pack()
		{

		}

		public bool isValidOn(DateTime utcDateTime)
		{
			// Without a date range every pack is valid. With one, both ends are exclusive, so a
			// time exactly equal to validFrom or validTo counts as invalid.
			if (!usingDate || (utcDateTime > validFrom && utcDateTime < validTo))
			{
				return true;
			}
			return false;
		}

		public bool isValid()
		{
			return isValidOn(DateTime.UtcNow);
		}

		public void SetValidPeriod(DateTime start, DateTime end)
		{
			validFrom = start;
			validTo = end;
			usingDate = true;
		}
	}

	/// <summary>
	/// Stays null until LoadAllFromCache assigns it.
	/// </summary>
	private static Dictionary<string, Dictionary<string, Pack>> itemsInPacks; // string = bundledItem ID, Dictionary<packproductID, pack>

	public static Pack[] GetAllPacks()
	{
		Pack[] p = new Pack[packs.Values.Count];
		packs.Values.CopyTo(p, 0);
		return p;
	}

	public static Pack[] GetAllValidPacks()
	{
		List<Pack> validPacks = new List<Pack>(packs.Values.Count);
		Pack[] all = GetAllPacks();
		for (int i = 0; i < all.Length; i++)
		{
			if (all[i].isValid())
			{
				validPacks.Add(all[i]);
			}
		}
		return validPacks.ToArray();
	}

	public static string[] GetPackIDs()
	{
		string[] p = new string[packs.Keys.Count];
		packs.Keys.CopyTo(p, 0);
		return p;
	}


	private static DownloadCache fileCache = new DownloadCache("PurchasePacks", false, -1, false);
	private static DownloadCache imageCache = new DownloadCache("PurchasePacksImages", true, 5, false);

	public static void LoadAllFromCache()
	{
		// Both indexes are replaced, so any packs added before this call are dropped.
		packs = new Dictionary<string, Pack>(fileCache.FileCount);
		itemsInPacks = new Dictionary<string, Dictionary<string, Pack>>();
		
		var names = fileCache.FileNames;
		foreach (var n in names)
		{
			try
			{
				// ParsePack returns null for short or unverified files, and AddPack then throws on
				// null. The empty catch skips that file, as it does for read errors, parse errors
				// and duplicate product IDs.
				AddPack(ParsePack(File.ReadAllBytes(n)));
			}
			catch (Exception)
			{
			}
		}
	}

	public static void AddPack(Pack pack)
	{
		// Dictionary.Add throws on a duplicate productID before the item index is touched, so a
		// rejected pack leaves no item entries behind.
		packs.Add(pack.productID, pack);
		for (int i = 0; i < pack.productIDs.Length; i++)
		{
			string itemProductID = pack.productIDs[i];
			Dictionary<string, Pack> inPacks = null;
			if (!itemsInPacks.TryGetValue(itemProductID, out inPacks))
			{
				itemsInPacks[itemProductID] = inPacks = new Dictionary<string, Pack>();
			}
			// An item listed twice in the same pack still maps to a single entry.
			inPacks[pack.productID] = pack;
		}
	}

	public static void RemovePack(Pack pack)
	{
		packs.Remove(pack.productID);
		for (int i = 0; i < pack.productIDs.Length; i++)
		{
			string itemProductID = pack.productIDs[i];
			Dictionary<string, Pack> inPacks = null;
			if (itemsInPacks.TryGetValue(itemProductID, out inPacks))
			{
				inPacks.Remove(pack.productID);
				if (inPacks.Count == 0)
				{
					// Empty inner maps are deleted, so a later lookup for that item returns null.
					itemsInPacks.Remove(itemProductID);
				}
			}
		}
	}

	private static void CachePack(Pack pack)
	{
		// Stores the whole signed file, signature included, so it is verified again when reloaded.
		File.WriteAllBytes(fileCache.GetPath(pack.productID), pack.raw);
		fileCache.SetFileUsed(pack.productID);
	}

	private static void UnCachePack(Pack pack)
	{
		fileCache.RemoveFile(pack.productID);
	}

	private static Dictionary<string, Pack> packs = new Dictionary<string, Pack>();

	public static Pack GetPackFromPackProductID(string productID)
	{
		Pack p = null;
		packs.TryGetValue(productID, out p);
		return p;
	}

	public static Pack[] GetPacksFromBundledItemProductID(string bundledItemProductID)
	{
		Dictionary<string, Pack> p = null;
		itemsInPacks.TryGetValue(bundledItemProductID, out p);
		// Returns null rather than an empty array when the item is in no pack.
		if (p == null || p.Count == 0)
		{
			return null;
		}
		Pack[] packArr = new Pack[p.Count];
		p.Values.CopyTo(packArr, 0);
		return packArr;
	}

	private static Pack ParsePack(byte[] data)
	{
		// A file needs more than the 256 signature bytes to carry any payload.
		if (data.Length <= 256)
		{
			return null;
		}

		byte[] signature = new byte[256];	// signature is always 2048 bit
		byte[] realData = new byte[data.Length - 256];

		// For a 300-byte file, bytes 0 to 255 become the signature and the remaining 44 bytes the
		// JSON payload.
		Array.Copy(data, signature, 256);
		Array.Copy(data, 256, realData, 0, data.Length - 256);
		
		if (!Verify(realData, signature))
		{
			return null;
		}

		// Missing keys leave the matching fields null.
		Dictionary<string, object> json = Json.Deserialize(System.Text.Encoding.UTF8.GetString(realData)) as Dictionary<string, object>;
		Pack p = new Pack();
		p.raw = data;
		object val = null;
		object val2 = null;
		if (json.TryGetValue("productID", out val))
		{
			p.productID = val as string;
		}
		if (json.TryGetValue("title", out val))
		{
			p.title = val as string;
		}
		if (json.TryGetValue("description", out val))
		{
			p.description = val as string;
		}
		if (json.TryGetValue("imageURL", out val))
		{
			p.spriteUrl = val as string;
		}
		if (json.TryGetValue("items", out val))
		{
			p.productIDs = (val as List<object>).ConvertAll<string>(delegate (object obj)
			{
				return obj as string;
			}).ToArray();
		}
		// Both keys must be present; with only one the pack stays valid at all times. Each value
		// must parse as an integer file time, or .Value throws.
		if (json.TryGetValue("availableFrom", out val) && json.TryGetValue("availableTo", out val2))
		{
			p.SetValidPeriod(DateTime.FromFileTimeUtc((val as long?).Value), DateTime.FromFileTimeUtc((val2 as long?).Value));
		}

		return p;
	}

	public static void LoadImage(Pack pack, Action<Sprite> onLoaded)
	{
		try
		{
			// Exceptions from the fetch are swallowed, so onLoaded may never be called.
			imageCache.FetchSprite(pack.spriteUrl, onLoaded);
		}
		catch (Exception)
		{
		}
	}

	private static byte[] Exponent = new byte[] { 0x11, };
	private static byte[] ModulusMask = new byte[256];	// placeholder: 256 bytes that mask the modulus

	private static byte[] MaskedModulus = new byte[256];	// placeholder: the masked 2048 bit modulus

	public static bool Verify(byte[] signedData, byte[] signature)
	{
		if (signedData == null || signedData.Length == 0 || signature == null || signature.Length == 0)
			return false;

		RSAParameters provparams = new RSAParameters();
		provparams.Modulus = GetCryptoModulus();
		provparams.Exponent = Exponent;
		RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
		provider.ImportParameters(provparams);
		// Succeeds only if the signature is a PKCS#1 v1.5 RSA signature over the SHA-1 hash of the
		// payload.
		return provider.VerifyData(signedData, new SHA1Managed(), signature);
	}

	internal static byte[] GetCryptoModulus()
	{
		byte[] result = new byte[256];	// 2048 bit keys
		for (int i = 0; i < 256; i++)
		{
			// The modulus is rebuilt on each call by XORing the two 256-byte tables byte by byte.
			result[i] = (byte) (MaskedModulus[i] ^ ModulusMask[i]);
		}

		return result;
	}
}
