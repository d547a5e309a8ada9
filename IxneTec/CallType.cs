/*
 * Defines two call kinds, absolute and long, marked serializable.
 */
using System;

namespace IxneTec {
	[Serializable]
	public enum CallType {
		Absolute,
		Long
	}
}
