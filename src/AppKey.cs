/*
 * Checks that a UTF-8 string was signed with the RSA key in the n and e fields using SHA-1, and
 * also requires the XOR of all bytes in n to equal xorSumComp. Null or empty inputs return false
 * before any decoding, and Verify returns true only when both checks pass.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

internal static class AppKey
{
    private static byte[] n = new byte[]{0};
    private static byte[] e = new byte[]{1,0,1};
    private const byte xorSumComp = (byte)39;

    public static bool Verify(string signedData, string signature)
    {
        if (signedData == null || signedData.Length == 0 || (signature == null || signature.Length == 0))
            return false;
        // Both checks are computed before they are combined, so a matching signature still fails
        // if the modulus checksum differs.
        byte xorSum = (byte)0;
        foreach (byte value in AppKey.n)
            xorSum ^= value;
        RSAParameters parameters = new RSAParameters();
        parameters.Modulus = AppKey.n;
        parameters.Exponent = AppKey.e;
        byte[] bytes = Encoding.UTF8.GetBytes(signedData);
        // A signature that is not valid Base64 makes this throw a FormatException instead of
        // returning false.
        byte[] signatureBytes = Convert.FromBase64String(signature);
        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
        rsa.ImportParameters(parameters);
        SHA1Managed sha1 = new SHA1Managed();
        bool verified = rsa.VerifyData(bytes, sha1, signatureBytes);
        bool xorMatches = xorSum == xorSumComp;
        return verified && xorMatches;
    }
}
