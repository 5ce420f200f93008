/*
 * URL-safe Base64: padding dropped, and '+' and '/' become '-' and '_'.
 */
using System;

public static class Base64Url
{
	public static string Encode(byte[] data)
	{
		return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
	}
}
