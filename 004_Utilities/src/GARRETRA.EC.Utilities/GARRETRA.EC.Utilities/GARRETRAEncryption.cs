using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GARRETRA.EC.Utilities.Misc
{

	/// <summary>
	/// Public class for GARRETRA-defined encryption/decryption. Provides methods to encrypt and decrypt strings.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <b>Security Warning:</B> These methods provide encryption intended to obfuscate passwords 
	/// stored in configuration files, and are not suitable for any other use. Documented vulnerabilities
	/// in the encryption scheme include susceptibility to cryptanalytic and plain-text attacks.
	/// USE AT YOUR OWN RISK.
	/// </para>
	/// <para>
	/// Strings encrypted with Encrypt() can only be successfully decrypted with Decrypt().
	/// For Encrypt()/Decrypt():
	/// <list type="number">
	/// <item>a null or empty string is returned unchanged</item>
	/// <item>for Encrypt(), strings that are already encrypted (begin with prefix defined in c_Prefix) are returned unchanged</item>
	/// </list>
	/// </para>
	/// </remarks>
	public static class GARRETRAEncryption
	{
		//! Decryption exponent
		const uint c_DecryptPower = 0x00000003;
		//! Encryption key for v1.x passwords
		const uint c_Key = 0x60DFC3FF;
		//! Encryption key for v2.00 passwords
		const uint c_002Key = 0x5CD8EE25;
		//! Encryption exponent for v1.x passwords
		const uint c_EncryptPower = 0x4093B9AB;
		//! Encryption exponent for v2.00 passwords
		const uint c_002EncryptPower = 0x3DE4FEAB;
		//! Maximum length of decrypted data
		const int c_MaxDecryptedDataLength = 65535;
		//! Decrypted data prefix (identifies encrpyted data with v2.00 encryption key)
		const string c_Prefix = "{garretra002}";


		/// <summary>
		/// Decrypts the given string.
		/// </summary>
		/// <param name="inString">
		/// String containing the encrypted data.
		/// </param>
		/// <returns>
		/// The decrypted string.
		/// </returns>
		/// <remarks>
		/// Empty strings are returned unchanged. Strings encrypted with
		/// Encrypt() can only be successfully decrypted with Decrypt().
		/// </remarks>
		public static string Decrypt(string inString)
		{
			// nothing to do if input string is empty
			if (string.IsNullOrEmpty(inString))
				return inString;

			// default to v1.x password parameters
			uint keyToUse = c_Key;

			// decryption method is chosen based on the prefix attached to the string.
			if (inString.Trim().ToLowerInvariant().StartsWith(c_Prefix, true, null))
			{
				// remove the prefix and switch to v2.00 encryption key
				inString = inString.Remove(0, c_Prefix.Length);
				keyToUse = c_002Key;
			}

			// verify input string is valid
			if (inString.Length % 2 != 0)
				throw new ArgumentException("Input string is not in valid format for decryption");

			// convert the hex ascii string to a byte array
			byte[] encryptedBytes = ConvertHexStringToByteArray(inString);

			// decrypt the data
			byte[] decryptedBytes = Decrypt(encryptedBytes, keyToUse, c_DecryptPower);

			if (decryptedBytes == null)
				throw new ArgumentException("Input string is not in valid format for decryption");

			int bytesUsed, charsUsed;
			bool completed;

			// convert back to a string
			char[] outString = new char[decryptedBytes.Length * 1]; // allow for 2-byte encoding
			Encoding encoding = Encoding.UTF8;
			Decoder decoder = encoding.GetDecoder();
			decoder.Convert(decryptedBytes, 0, decryptedBytes.Length, outString, 0, decryptedBytes.Length * 1, true, out bytesUsed, out charsUsed, out completed);

			// verify the conversion succeeded
			if (!completed)
				throw new InvalidOperationException("Error converting string to byte array");

			return new string(outString, 0, charsUsed);
		}

		/// <summary>
		/// Encrypts the given string.
		/// </summary>
		/// <param name="inString">
		/// String to encrypt.
		/// </param>
		/// <returns>
		/// A string containing the encrypted data.
		/// </returns>
		/// <remarks>
		/// Empty strings and encrypted strings are returned unchanged. Strings encrypted with
		/// Encrypt() can only be successfully decrypted with Decrypt().
		/// </remarks>
		public static string Encrypt(string inString)
		{
			// nothing to do if input string is empty
			if (string.IsNullOrEmpty(inString))
				return inString;

			// return if string is already encrypted
			if (inString.Trim().ToLowerInvariant().StartsWith(c_Prefix.Substring(0, 4), true, null))
				return inString;

			// convert string to byte array
			// to be consistent with the current password implementation (ASCII), we have to use up to 2-bytes for every 1-byte of ASCII data
			// when taking the encoding into account
			int bytesUsed, charsUsed;
			bool completed;
			byte[] byteData = new byte[inString.Length * 2];
			Encoding encoding = Encoding.UTF8;
			Encoder encoder = encoding.GetEncoder();
			encoder.Convert(inString.ToCharArray(), 0, inString.Length, byteData, 0, inString.Length * 2, true, out charsUsed, out bytesUsed, out completed);

			// verify the conversion succeeded
			if (!completed)
				throw new InvalidOperationException("Error converting string to byte array");

			// shrink to fit the actually used bytes from the encode conversion
			Array.Resize(ref byteData, bytesUsed);

			// encrypt the data
			byte[] encryptedBytes = Encrypt(byteData, c_002Key, c_002EncryptPower);
			// convert to hex ascii and return string
			return c_Prefix + ConvertByteArrayToHexString(encryptedBytes);
		}

		/// <summary>
		/// Decrypts the given data.
		/// </summary>
		/// <param name="encryptedData">
		/// Data to decrypt.
		/// </param>
		/// <param name="key">
		/// Encryption key.
		/// </param>
		/// <param name="decryptPower">
		/// Decryption exponent.
		/// </param>
		private static byte[] Decrypt(byte[] encryptedData, uint key, uint decryptPower)
		{
			// verify we are not on an empty string or a string too short (to 4 bytes of encrypted data)
			if (encryptedData == null || encryptedData.Length < 5)
				return null;

			// if key length is less than 32 bits, return original data (not encrypted?)
			if ((key & 0xff000000) == 0)
				return encryptedData;


			// get the first 32-bit word of encrypted data
			uint encryptedValue = 0;
			int i;
			for (i = 3; i >= 0; i--)
				encryptedValue = encryptedValue * 0x100 + encryptedData[i];

			uint decryptedBlock = PowMod(encryptedValue, decryptPower, key);

			// first 16 bits of the first word is the length of the decrypted data
			int length = (int)decryptedBlock & 0xffff;

			// allocate a buffer to hold the decrypted data
			byte[] decryptedData = new byte[length];

			// start the index assuming the first 4 bytes was just for holding length
			int dataIndex = 0;

			// skip remaining part of first block of encrypted data
			int encryptedIndex = 4;
			while (encryptedIndex < encryptedData.Length)
			{
				// read and normalize encrypted data (OK to start from four byte forward because sometimes the value is less than three bytes)
				encryptedValue = encryptedData[encryptedIndex++];
				for (i = 0; i < 3; i++)
					encryptedValue = encryptedValue * 0x100 + (encryptedIndex < encryptedData.Length ? encryptedData[encryptedIndex++] : 0U);

				// decrypt next block of data
				decryptedBlock = PowMod(encryptedValue, decryptPower, key);

				byte[] t = new byte[3];
				// convert block to byte array
				for (i = 0; i < 3; i++)
				{
					t[i] = (byte)(decryptedBlock & 0xff);
					decryptedBlock >>= 8;
				}
				// copy data to the output array
				for (i = 2; i >= 0 && dataIndex < length; i--)
					decryptedData[dataIndex++] = t[i];
			}

			// return the decrypted data.
			return decryptedData;
		}

		/// <summary>
		/// Encrypts the given data.
		/// </summary>
		/// <param name="data">
		/// Data to encrypt.
		/// </param>
		/// <param name="key">
		/// Encryption key.
		/// </param>
		/// <param name="encryptPower">
		/// Encryption exponent.
		/// </param>
		private static byte[] Encrypt(byte[] data, uint key, uint encryptPower)
		{
			// verify we are not on the empty string, and that data length is within limits
			if (data == null || data.Length == 0)
				return null;

			if (data.Length > c_MaxDecryptedDataLength) // String too long
				throw new ArgumentOutOfRangeException("data", "Data array size exceeds maximum limit");

			// if key length is less than 32 bits, return original
			if ((key & 0xff000000) == 0)
				return data;

			// allocate a buffer to hold output data
			byte[] encryptedData = new byte[4 * ((data.Length + 5) / 3)];

			// put length in first 16 bits of first word (64K limit), and mangle nibbles around the middle of the buffer to use as one-time pad
			uint encryptedBlock = ((uint)data[data.Length >> 1] << 16) + (uint)data.Length;

			// encrypt it
			uint tokenValue = PowMod(encryptedBlock, encryptPower, key);

			int encryptedIndex = 0;
			for (; encryptedIndex < 4; encryptedIndex++)
			{
				encryptedData[encryptedIndex] = (byte)(tokenValue & 0xff);
				tokenValue >>= 8;
			}

			// use the first byte of encrypted data to XOR the next word
			byte previousEncryptedByte = encryptedData[0];

			// mask to only allow byte%key bits of the next block to leak through
			byte mask = 1;
			for (byte index2 = (byte)(key >> 25); index2 != 0; index2 >>= 1)
				mask <<= 1;

			mask--;

			for (int dataIndex = 0; dataIndex < data.Length; )
			{
				encryptedBlock = (uint)mask & (uint)previousEncryptedByte; // masked

				// add data
				int i;
				for (i = 0; i < 3; i++)
					encryptedBlock = encryptedBlock * 0x100 + (dataIndex < data.Length ? data[dataIndex++] : 0U);

				tokenValue = PowMod(encryptedBlock, encryptPower, key);

				byte[] bb = new byte[4];
				for (i = 0; i < 4; i++)
				{ // convert block to byte array
					bb[i] = (byte)(tokenValue & 0xff);
					tokenValue >>= 8;
				}
				// reverse the bytes
				encryptedData[encryptedIndex++] = bb[3];
				for (i = 2; i >= 0 && encryptedIndex < encryptedData.Length; i--)
					encryptedData[encryptedIndex++] = bb[i];

				//And use the first byte of the block as the next encrypted block
				previousEncryptedByte = bb[0];
			}
			return encryptedData;
		}

		/// <summary>
		/// Computes a^b mod n.
		/// </summary>
		/// <param name="baseValue">
		/// The value of a.
		/// </param>
		/// <param name="power">
		/// The value of b.
		/// </param>
		/// <param name="modulus">
		/// The value of n.
		/// </param>
		private static uint PowMod(uint baseValue, uint power, uint modulus)
		{
			uint product = 1;
			if (power != 0)
			{
				long val = baseValue;
				if ((power & 0x00000001) != 0)
					product = (uint)((long)product * val % (long)modulus);

				while (power != 1)
				{
					val *= val;
					val %= (long)(ulong)modulus;
					power >>= 1;

					if ((power & 0x00000001) != 0)
						product = (uint)((long)product * val % (long)modulus);
				}
			}
			return product;
		}

		/// <summary>
		/// Converts hex ascii string to a byte array.
		/// </summary>
		/// <param name="inString">
		/// String to convert.
		/// </param>
		private static byte[] ConvertHexStringToByteArray(string inString)
		{
			byte[] byteData = new byte[inString.Length / 2];
			int index = 0;
			for (int i = 0; i < inString.Length; i += 2)
			{
				int val = (inString[i] >= 'A') ? ((inString[i] - 'A') + 10) : (inString[i] - '0');
				int val2 = val * 16;
				val = (inString[i + 1] >= 'A') ? ((inString[i + 1] - 'A') + 10) : (inString[i + 1] - '0');
				val2 += val;
				byteData[index++] = (byte)val2;
			}
			return byteData;
		}

		/// <summary>
		/// Converts a byte array to a hex ascii string.
		/// </summary>
		/// <param name="inBytes">
		/// The byte array to convert.
		/// </param>
		private static string ConvertByteArrayToHexString(byte[] inBytes)
		{
			string retVal = "";
			for (int index = 0; index < inBytes.Length; index++)
				retVal += inBytes[index].ToString("X", System.Globalization.CultureInfo.InvariantCulture.NumberFormat).PadLeft(2, '0');

			return retVal;
		}
	}
}
