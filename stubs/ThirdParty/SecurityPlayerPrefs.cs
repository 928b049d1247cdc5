// Stand-in for SecurityPlayerPrefs (a PlayerPrefs helper script): MakeHash gives the lower-case hex MD5 of
// the UTF-8 text, which the game uses as its save keys.
using System;
using System.Security.Cryptography;
using System.Text;

public static class SecurityPlayerPrefs
{
    public static string MakeHash(string original)
    {
        return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(original)));
    }
}
