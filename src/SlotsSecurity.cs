using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Hashes names and encrypts the save files and PlayerPrefs values with AES under the key held
/// here. CFB mode with no padding keeps every length readable, so a damaged save decrypts to bytes
/// that fail to deserialize, which the readers catch.
/// </summary>
public class SlotsSecurity
{
	private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("slots-prefs-key-7Qm2xR9vLc"));
	private static readonly byte[] iv = MD5.HashData(Encoding.UTF8.GetBytes("slots-prefs-iv-4TzW8nKp"));

	public static string hash256(string text)
	{
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}

	private Aes createAes()
	{
		Aes aes = Aes.Create();
		aes.Key = key;
		aes.IV = iv;
		aes.Mode = CipherMode.CFB;
		aes.FeedbackSize = 8;
		aes.Padding = PaddingMode.None;
		return aes;
	}

	public ICryptoTransform getPrefsCryptoTransformEnc()
	{
		return createAes().CreateEncryptor();
	}

	public ICryptoTransform getPrefsCryptoTransformDec()
	{
		return createAes().CreateDecryptor();
	}

	public string EncryptPrefs(string data)
	{
		byte[] plain = Encoding.UTF8.GetBytes(data);
		return Convert.ToBase64String(getPrefsCryptoTransformEnc().TransformFinalBlock(plain, 0, plain.Length));
	}

	public string DecryptPrefs(string data)
	{
		byte[] cipher = Convert.FromBase64String(data);
		return Encoding.UTF8.GetString(getPrefsCryptoTransformDec().TransformFinalBlock(cipher, 0, cipher.Length));
	}
}
