using System;
using System.Security.Cryptography;
using System.Text;

public class Md5
{
	// The lowercase hex MD5 of the string's UTF-8 bytes, as the login service's md5() computes it.
	public static string Md5Sum(string strToEncrypt)
	{
		return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(strToEncrypt)));
	}
}
