using System;
using System.Text;

/// <summary>
/// RC4 stream cipher over byte arrays, used by SaveStateExporter to encrypt save data in place.
/// RC4 is symmetric: decrypting is encrypting again with the same key.
/// </summary>
public static class CryptoUtilities
{
	#region Methods

	/// <summary>
	/// Encrypts the data in place with RC4 under the given key.
	/// </summary>
	public static void gc_rc4_byte_encrypt(byte[] data, string key)
	{
		rc4_in_place(data, Encoding.UTF8.GetBytes(key));
	}

	/// <summary>
	/// Decrypts the data in place with RC4 under the given key.
	/// </summary>
	/// <returns><c>false</c> when there is no data or no key to decrypt with.</returns>
	public static bool gc_rc4_byte_decrypt(byte[] data, string key)
	{
		if (data == null || string.IsNullOrEmpty(key))
		{
			return false;
		}

		rc4_in_place(data, Encoding.UTF8.GetBytes(key));
		return true;
	}

	/// <summary>
	/// The key-scheduling algorithm, then the keystream XORed over the data.
	/// </summary>
	private static void rc4_in_place(byte[] data, byte[] key)
	{
		byte[] s = new byte[256];
		for (int i = 0; i < 256; i++)
		{
			s[i] = (byte)i;
		}

		for (int i = 0, j = 0; i < 256; i++)
		{
			j = (j + s[i] + key[i % key.Length]) & 0xFF;
			swap(s, i, j);
		}

		for (int n = 0, i = 0, j = 0; n < data.Length; n++)
		{
			i = (i + 1) & 0xFF;
			j = (j + s[i]) & 0xFF;
			swap(s, i, j);
			data[n] ^= s[(s[i] + s[j]) & 0xFF];
		}
	}

	private static void swap(byte[] s, int i, int j)
	{
		byte temp = s[i];
		s[i] = s[j];
		s[j] = temp;
	}

	#endregion
}
