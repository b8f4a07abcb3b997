/*
 * Writes and reads a fixed 64-byte ASCII text field. Shorter strings are space-padded, longer ones
 * are cut to 64 characters, and reading trims trailing spaces, so "Bob" goes out as 64 bytes and
 * comes back as "Bob".
 */
using System;
using System.IO;
using System.Text;

namespace HockeyModules.Networking.Dtos
{
	public static class DtoHelpers
	{
		public static void WriteString(string str, BinaryWriter writer)
		{
			if (str.Length < 64)
			{
				str = str.PadRight(64);
			}
			else if ( str.Length > 64)
			{
				str = str.Substring(0, 64);
			}
			byte[] bytes = Encoding.ASCII.GetBytes(str);
			writer.Write(bytes);
		}

		public static string ReadString(BinaryReader reader)
		{
			var bytes = reader.ReadBytes(64);
			return Encoding.ASCII.GetString(bytes).TrimEnd();
		}
	}
}
