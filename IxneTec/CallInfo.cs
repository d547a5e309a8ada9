/*
 * Serializable call site: call kind, byte offset in firmware, and target address.
 */
using System;

namespace IxneTec
{
	[Serializable]
	public class CallInfo
	{
		public CallType Type { get; set; }

		public int Offset { get; set; }

		public int Value { get; set; }
	}
}
