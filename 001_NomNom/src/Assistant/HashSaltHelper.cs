/*
 * Turns a string and a salt into an uppercase hexadecimal MD5 digest. The public overloads make
 * the salt text, both strings become UTF-8 bytes, the byte overload joins text bytes then salt
 * bytes and hashes them, and the string overload renders the 16-byte hash as 32 characters.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace NomNom.Assistant;

public static class HashSaltHelper
{
    public static string GetHashString(string inputString, int salt)
    {
        return GetHashString(inputString, salt.ToString());
    }

    public static string GetHashString(string inputString, string salt)
    {
        var stringBuilder = new StringBuilder();

        foreach (byte b in GenerateSaltedHash(inputString, salt))
        {
            // "X2" gives two uppercase digits per byte with a leading zero, so byte 10 becomes
            // "0A".
            stringBuilder.Append(b.ToString("X2"));
        }

        return stringBuilder.ToString();
    }

    private static byte[] GenerateSaltedHash(string plainText, string salt)
    {
        byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
        byte[] saltBytes = Encoding.UTF8.GetBytes(salt);

        return GenerateSaltedHash(plainTextBytes, saltBytes);
    }

    private static byte[] GenerateSaltedHash(IReadOnlyList<byte> plainText, IReadOnlyList<byte> salt)
    {
        using var md5 = MD5.Create();

        // Text and salt are joined with no separator, so ("ab", "c") and ("a", "bc") hash the same
        // bytes.
        byte[] plainTextWithSaltBytes = new byte[plainText.Count + salt.Count];

        for (int i = 0; i < plainText.Count; ++i)
        {
            plainTextWithSaltBytes[i] = plainText[i];
        }

        for (int i = 0; i < salt.Count; ++i)
        {
            plainTextWithSaltBytes[plainText.Count + i] = salt[i];
        }

        return md5.ComputeHash(plainTextWithSaltBytes);
    }
}
