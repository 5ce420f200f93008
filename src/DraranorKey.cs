using System;

public static class DraranorKey
{
	// First line: Base64 signature; the rest: the signed data.
	public static string GetVerifiedString(string text)
	{
		try
		{
			int nl = text.IndexOf('\n');
			if (nl < 0)
				return null;
			string data = text.Substring(nl + 1);
			return AppKey.Verify(data, text.Substring(0, nl).Trim()) ? data : null;
		}
		catch (Exception)
		{
			return null;
		}
	}
}
