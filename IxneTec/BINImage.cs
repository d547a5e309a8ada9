/*
 * Serializable record of one bank image's file name and payload length.
 */
using System;

namespace IxneTec
{
	[Serializable]
	public class BINImage
	{
		public int PayloadLength { get; set; }

		public string FileName { get; set; }
	}
}
