/*
 * Reads and writes a 128-byte EDID as a hex text dump. The dump holds a header, a column ruler, a
 * divider, then eight rows of sixteen bytes, each led by its hex offset. Load ignores the ruler
 * and divider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace IxneTec
{
	public static class PhoenixEdidEditorFormat
	{
		public static byte[] Load(string fileName)
		{
			List<string> lines = File.ReadAllLines(fileName).ToList();
			byte[] data = new byte[128];

			for (int i = 0; i < lines.Count; i++)
			{
				if (i == 0)
				{
					if (!lines[i].StartsWith("EDID BYTES:"))
						throw new Exception("File doesn't appear to be valid Phoenix EDID Designer format");
				}
				else if (i != 1 && i != 2)
				{
					if (i == 11)
						throw new Exception("Too many lines in source file!");

					ParseDataLine(lines[i], ref data, 16 * (i - 3));
				}
			}

			return data;
		}


		public static void Save(string fileName, byte[] contents)
		{
			List<string> lines = new List<string>();

			lines.Add("EDID BYTES:");
			lines.Add("0x   00 01 02 03 04 05 06 07 08 09 0A 0B 0C 0D 0E 0F");
			lines.Add("    ------------------------------------------------");

			for (int offset = 0; offset < 128; offset += 16)
				lines.Add(GetDataLine(contents, offset));

			File.WriteAllLines(fileName, lines);
		}


		private static void ParseDataLine(string line, ref byte[] data, int dataOffset)
		{
			// Drops the "00 | " prefix, then splits on single spaces.
			List<string> values = line.Substring(5).Split(new char[] { ' ' }).ToList();

			for (int i = 0; i < 16; i++)
				data[i + dataOffset] = byte.Parse(values[i], NumberStyles.HexNumber);
		}


		private static string GetDataLine(byte[] data, int dataOffset)
		{
			// Row offsets print as hex: 00, 10 … 70.
			string line = string.Format("{0:X2} |", dataOffset);

			for (int i = 0; i < 16; i++)
				line += string.Format(" {0:X2}", data[i + dataOffset]);

			return line;
		}
	}
}
