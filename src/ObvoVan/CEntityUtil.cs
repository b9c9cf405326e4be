/*
 * Builds random strings and time-stamped entity keys. GenerateRandomID and GeneratePassword only
 * pick a character table and length, then hand off to _generateRandom, which fills each character
 * from a cryptographic random source. GenerateTempEntityKey forwards to GenerateAppEntityKey with
 * "TEMP", which joins an optional class prefix, the upper-cased app name, a UTC timestamp and a
 * random int.
 */
using UnityEngine;

using System;
using System.Security.Cryptography;
using System.Text;

namespace ObvoVan 
{
	public class CEntityUtil 
	{
		//--------------------------------------------------------------------//
		// PASSWORD/ID GENERATION STATICS                                     //
		//--------------------------------------------------------------------//
		private static char[] m_passwordCharsSafe = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ!*()-_."
												.ToCharArray();

		private static char[] m_passwordChars = ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ!@#$%&*()-_+=]"
											  + "[{}|?.,<>").ToCharArray();

		private static int m_defaultPasswordLen = 16;

		public static string GenerateRandomID(int len, bool useURLSafeChars) 
		{ 
			// With the flag set, the shorter table of letters and a few punctuation marks is used
			// instead of the full symbol table.
			char[] charChoices = useURLSafeChars ? m_passwordCharsSafe : m_passwordChars;
			
			// generate it
			return _generateRandom(charChoices, len);
		}

		public static string GenerateTempEntityKey(string simpleClassname = null)		
		{
			return GenerateAppEntityKey("TEMP", simpleClassname);
		}

		public static string GenerateAppEntityKey(string appName, string simpleClassname = null)
		{
			// null appName wasn't sepecified
			if (appName == null)
			{
				Debug.LogWarning("[CEntityUtil] Can't generate app entity key, as the appName passed is null, "
							   + "returning temporary key");
				appName = "TEMP";
			}

			// get the current UTC timestamp
			long timestamp = DateTimeExtensions.GetUTCFlashTimestamp(DateTime.UtcNow);

			// generate a random number between -MxInt and MaxInt
			int randNum = UnityEngine.Random.Range(int.MinValue, int.MaxValue);

			// generate the random key
			string formattedClassname = simpleClassname != null ? simpleClassname + "." : string.Empty;
			// For example, class "Player" and app "game" give
			// "Player.GAME_UID_<timestamp>_<rand>"; the random int can be negative, so the key may
			// contain "_-".
			return formattedClassname + appName.ToUpper() + "_UID_" + timestamp + "_" + randNum;
		}

		public static string GeneratePassword()
		{
			return _generateRandom(m_passwordChars, m_defaultPasswordLen);
		}

		private static string _generateRandom(char[] chars, int len)
		{
			StringBuilder builder = new StringBuilder(len);

			// cache length
			int charsLen = chars.Length;

			using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
			{
				// One four-byte buffer is refilled for every character, giving one unsigned 32-bit
				// value per character.
				byte[] buffer = new byte[4];
				for (int iLetter = 0; iLetter < len; iLetter++)
				{
					rng.GetBytes(buffer);
					uint value = BitConverter.ToUInt32(buffer, 0);
					// Modulo maps the value onto the table; with the 75-character full table, a
					// value of 1000 gives index 25, which is 'z'.
					builder.Append(chars[value % (uint)charsLen]);
				}
			}

			return builder.ToString();
		}
	}
}
