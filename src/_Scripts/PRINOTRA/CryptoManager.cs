/*
 * Reversibly scrambles ASCII text by adding a repeating key to each byte and wraps the result in
 * Base64; Decrypt undoes it with the same key.
 */
using System;
using System.Text;

namespace PRINOTRA
{
	public class CryptoManager
	{

		public static string GlobalKey = "GLOBAL_KEY_PLACEHOLDER";
		public static string GlobalSig1 = "GLOBAL_SIG1_PLACEHOLDER";
		public static string GlobalSig2 = "GLOBAL_SIG2_PLACEHOLDER";

		public CryptoManager ()
		{

		}

		/// <summary>
		/// Byte i uses key[(i % n) - 1], with -1 wrapping to n - 1: with a 3-byte key, bytes 0, 1,
		/// 2 and 3 use key indices 2, 0, 1 and 2. The byte cast wraps sums and differences modulo
		/// 256. An empty key makes the modulo throw for non-empty input.
		/// </summary>
		private static byte[] ftbcrypt (byte[] input, byte[] key, bool enc)
		{			

			byte[] output = new byte[input.Length];
			for (int i=0; i < input.Length; i++) 
			{
				byte iByte =  input[i];

				int keyIndex = i % key.Length - 1;
				if (keyIndex < 0)
					keyIndex = key.Length + keyIndex;

				byte kByte =  key[keyIndex];
				
				byte res;

				if (enc)
				{
					res = (byte)(iByte + kByte);
				} else
				{
					res = (byte)(iByte - kByte);
				}

				output[i] = res;
			}

			return output;
					 
		}

		public static string Encrypt (string data, string key)
		{
			// ASCII encoding turns non-ASCII characters into '?', so only ASCII text round-trips.
			var inputBytes = Encoding.ASCII.GetBytes (data);
			var keyBytes = Encoding.ASCII.GetBytes (key);
			var output = ftbcrypt (inputBytes, keyBytes, true);
			return Convert.ToBase64String (output);
		}
		
		public static string Decrypt (string data, string key)
		{
			var inputBytes = Convert.FromBase64String (data);
			var keyBytes = Encoding.ASCII.GetBytes (key);
			var output = ftbcrypt (inputBytes, keyBytes, false);
			return Encoding.ASCII.GetString (output);
		}
	}
}
