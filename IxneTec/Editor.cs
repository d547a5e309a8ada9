/*
 * Serializable call sites and DPLL offset; passing one to Load skips searching firmware.
 */
using System;

namespace IxneTec
{
	[Serializable]
	public class Editor
	{
		public CallInfo VgaDvi { get; set; }

		public CallInfo AutoAdjust { get; set; }

		public CallInfo NoSignal { get; set; }

		public int DPllCrntOffset { get; set; }
	}
}
