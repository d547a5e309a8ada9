/*
 * Serializable bundle tying a device and software family to two bank images and editor offsets.
 */
using System;

namespace IxneTec
{
	[Serializable]
	public class RTDIspSet
	{
		public Device Device { get; set; }

		public BINImage Bank0Image { get; set; }

		public BINImage Bank1Image { get; set; }

		public int SoftwareFamily { get; set; }

		public Editor Editor { get; set; }
	}
}
