using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IxneTec
{
	/// <summary>
	/// Edits an in-memory firmware image located by byte-pattern searches over 8051 code; Load must
	/// succeed before any property or Save is used, since every offset and block comes from it.
	/// </summary>
	public class EVVEFENFirmwareEditor
	{
		private int _vdisOffset;
		private int _tconOffset;

		private int _dviEdidOffset;
		private int _vgaEdidOffset;
		private int _noSignalOffset;

		private int _inputPopupCodeOffset;
		private int _autoAdjustPopupCodeOffset;
		private int _dpllCrntCodeOffset;

		private VdisBlock _timings;
		private TconBlock _tcon;
		private Editor _meta;

		/// <summary>
		/// Properties write opcode, DPLL and EDID bytes straight into this array, while timing and
		/// TCON edits stay in the structs until Save copies them back.
		/// </summary>
		public byte[] _file;

#region Properties
		public ushort VerticalActiveStart
		{
			get { return _timings.DV_ACT_STA; }
			set { _timings.DV_ACT_STA = value; }
		}


		// Setting the VerticalActiveEnd updates 'VerticalActive'
		public ushort VerticalActiveEnd
		{
			get { return _timings.DV_ACT_END; }
			set
			{
				_timings.DV_ACT_END = value;
				// Recomputed from the current start, so set VerticalActiveStart first; an end
				// below the start wraps around in the ushort cast.
				_timings.PIXELS_Y = (ushort)(_timings.DV_ACT_END - _timings.DV_ACT_STA);
			}
		}


		public ushort VerticalTotal
		{
			get { return _timings.DV_TOTAL; }
			set { _timings.DV_TOTAL = value; }
		}

		// Read-only property, number of active lines
		public ushort VerticalActive
		{
			get { return _timings.PIXELS_Y; }
		}

		
		public byte VerticalSyncEnd
		{
			get { return _timings.DVS_END; }
			set { _timings.DVS_END = value; }
		}


		// Adding 10 to these values centers position with original image
		public ushort HorizontalActiveStart
		{
			// The stored value is 10 below what is shown, e.g. a stored 38 reads as 48 and writing
			// 48 stores 38 again.
			get { return (ushort)(_timings.DH_ACT_STA + 10); }
			set
			{
				if (value < 10)
					throw new Exception("DH_ACT_STA cannot be less than 10");

				_timings.DH_ACT_STA = (ushort)(value - 10);
			}
		}


		// Setting the HorizontalActiveEnd updates 'HorizontalActive'
		public int HorizontalActiveEnd
		{
			get { return _timings.DH_ACT_END + 10; }
			set
			{
				if (value < 10)
					throw new Exception("DH_ACT_END cannot be less than 10");

				_timings.DH_ACT_END = (ushort)(value - 10);
				// Uses the stored start and end, which share the same offset of 10, so the width
				// is unaffected by it; set the start first.
				_timings.PIXELS_X = (ushort)(_timings.DH_ACT_END - _timings.DH_ACT_STA);
			}
		}


		// Adding 4 to these values seems to make horizontal position same with original image
		public int HorizontalTotal
		{
			// Stored value is 4 below the shown total, e.g. a stored 1340 reads as 1344.
			get { return _timings.DH_TOTAL + 4; }
			set
			{
				if (value < 4)
					throw new Exception("DH_TOTAL cannot be less than 4");

				_timings.DH_TOTAL = (ushort)(value - 4);
			}
		}


		// Read-only property, number of active pixels per line
		public int HorizontalActive
		{
			get { return _timings.PIXELS_X; }
		}


		public byte HorizontalSyncEnd
		{
			get { return _timings.DHS_END; }
			set { _timings.DHS_END = value; }
		}


		// When set will enable 18 bit mode
		public bool Is18Bit
		{
			get { return (_timings.VdisFlags & 0x80) == 0x80; }
			set
			{
				if (value)
					_timings.VdisFlags |= 0x80;
				else
					_timings.VdisFlags &= 0x7f;
			}
		}


		public bool IsDualPort
		{
			get { return (_timings.VdisFlags & 0x08) == 0x08; }
			set
			{
				if (value)
					_timings.VdisFlags |= 0x08;
				else
					_timings.VdisFlags &= 0xf7;
			}
		}


		public bool IsLvdsFpDlinkMapping
		{
			get { return (_tcon.LVDS_CTRL3 & 0x01) == 0x01; }
			set
			{
				if (value)
					_tcon.LVDS_CTRL3 |= 0x01;
				else
					_tcon.LVDS_CTRL3 &= unchecked((byte)~0x01);
			}
		}


		public bool ShowNoSignalPopup
		{
			get { return IsCodePresent(_meta.NoSignal); }
			set { SetInstruction(_meta.NoSignal, value); }
		}


		public bool ShowVgaDviPopup
		{
			get { return IsCodePresent(_meta.VgaDvi); }
			set { SetInstruction(_meta.VgaDvi, value); }
		}


		public bool ShowAutoAdjustPopup
		{
			get { return IsCodePresent(_meta.AutoAdjust); }
			set { SetInstruction(_meta.AutoAdjust, value); }
		}


		public byte[] DviEdidBlock
		{
			get
			{
				// EDID is between known boundaries
				return _file
					.Skip(_dviEdidOffset)
					.Take(128)
					.ToArray();
			}
			set
			{
				// overwrite DVI EDID block
				CopyBytes(ref _file, _dviEdidOffset, value);
			}
		}


		public byte[] VgaEdidBlock
		{
			get
			{
				// EDID is between known boundaries
				return _file
					.Skip(_vgaEdidOffset)
					.Take(128)
					.ToArray();
			}
			set
			{
				// overwrite VGA EDID block
				CopyBytes(ref _file, _vgaEdidOffset, value);
			}
		}


		public byte[] EdidBlocks
		{
			get
			{
				// Only one is needed since we will write both
				// EDID is between known boundaries
				return _file
					.Skip(_vgaEdidOffset)
					.Take(128)
					.ToArray();
			}
			set
			{
				// overwrite both EDID blocks
				CopyBytes(ref _file, _vgaEdidOffset, value);
				CopyBytes(ref _file, _dviEdidOffset, value);
			}
		}


		// DCLK Oscillator
		public bool OverrideDPllCrnt
		{
			// The patched byte is the opcode of the instruction found by FindDpllCrntBlock, and
			// its operand is the next byte.
			get { return _file[_meta.DPllCrntOffset] == 0x74; }
			set
			{
				if (value)
				{
					// Set to mov a,#
					_file[_meta.DPllCrntOffset] = 0x74;
				}
				else
				{
					// Set back to orl a,#
					_file[_meta.DPllCrntOffset] = 0x44;

					// Restore the original operand
					_file[_meta.DPllCrntOffset + 1] = 0x80;
				}
			}
		}


		public byte DPLL_CRNT
		{
			get { return _file[_meta.DPllCrntOffset + 1]; }
			set
			{
				// Ignored unless the opcode is already switched to the immediate move, so set
				// OverrideDPllCrnt first.
				if (OverrideDPllCrnt)
					_file[_meta.DPllCrntOffset + 1] = value;
			}
		}


		public byte LVDS_CTRL2
		{
			get { return _tcon.LVDS_CTRL2; }
			set { _tcon.LVDS_CTRL2 = value; }
		}


		// Bit 0 is used to signal FP/Dlink Mapping, which is handled through IsLvdsFpDlinkMapping
		public byte LVDS_CTRL3
		{
			get { return _tcon.LVDS_CTRL3; }
			set
			{
				// Bit 0 is kept from the current value, so only IsLvdsFpDlinkMapping changes it.
				byte lvds3 = (byte)(value & 0xfe);
				lvds3 |= (byte)(_tcon.LVDS_CTRL3 & 0x01);
				_tcon.LVDS_CTRL3 = lvds3;
			}
		}


		public byte LVDS_CTRL4
		{
			get { return _tcon.LVDS_CTRL4; }
			set { _tcon.LVDS_CTRL4 = value; }
		}


		public byte LVDS_CTRL5
		{
			get { return _tcon.LVDS_CTRL5; }
			set { _tcon.LVDS_CTRL5 = value; }
		}


		public int DclkFrequency
		{
			get
			{
				// Vertical Refresh * Vertical Total * Horizontal Total

				// Halved when Dual Port is enabled.

				int ret = 60 * VerticalTotal * HorizontalTotal;

				if (IsDualPort)
					ret /= 2;

				return ret;
			}
		}

		public Editor Editor
		{
			get { return _meta; }
		}

#endregion Public Properties

		// Supplying an Editor skips searching for the popup and DPLL code locations
		public bool Load(byte[] input, Editor meta)
		{
			_file = input;
			_meta = meta;

			// VDIS Block is found by looking for the 8051 code block that writes these registers
			if (!FindVdisBlock())
				return false;

			// TCon block is found the same way
			if (!FindTconBlock())
				return false;

			// Find offsets of the two EDID blocks
			if (!FindEdidBlock())
				return false;
			
			// No Meta provided, locate and build editor meta by introspecting the program
			// Otherwise we trust the editor to be accurate and just use its values
			if (meta == null)
			{
				if (!FindNoSignalPopupCode())
					return false;

				if (!FindInputPopupCode())
					return false;

				if (!FindAutoAdjustPopupCode())
					return false;

				if (!FindDpllCrntBlock())
					return false;

				SetEditorMetaData();
			}

			return true;
		}


		public byte[] Save()
		{
			// Order matters only in that both blocks are rebuilt from the structs before the
			// copies overwrite their original bytes.
			byte[] vdisBytes = GetVdisBytes(_timings);

			byte[] tconBytes = GetTconBytes(_tcon);
			
			CopyBytes(ref _file, _vdisOffset, vdisBytes);
			CopyBytes(ref _file, _tconOffset, tconBytes);

			return _file;
		}


		// Creates an editor-ready object
		private void SetEditorMetaData()
		{
			// We know offsets, now find out what the code instructions are pointing to
			_meta = new Editor();
			_meta.VgaDvi = GetCallInfo(_inputPopupCodeOffset);
			_meta.AutoAdjust = GetCallInfo(_autoAdjustPopupCodeOffset);
			_meta.NoSignal = GetCallInfo(_noSignalOffset);

			_meta.DPllCrntOffset = _dpllCrntCodeOffset;
		}


		private CallInfo GetCallInfo(int offset)
		{
			CallInfo ret = new CallInfo();
			ret.Offset = offset;

			// 8051 has two possible call instructions.
			if (_file[offset] == 0x12)
			{
				// Long Call '0x12 0xHH 0xLL'
				// Simple, just take <ushort>(H,L)
				ret.Type = CallType.Long;

				int instructionLength;
				ret.Value = Get8051CallAddr(_file, offset, out instructionLength).First();
			}
			else
			{
				// Absolute Call 'HHH 1 0 0 0 1 LLLLLLLL'
				// H bits are 3 MSB of address, and L are 8 LSB.
				ret.Type = CallType.Absolute;

				int instructionLength;
				ret.Value = Get8051CallAddr(_file, offset, out instructionLength).First();
			}

			return ret;
		}


		// Checks whether there is 8051 code set at the code injection instruction site
		private bool IsCodePresent(CallInfo meta)
		{
			// No Operation Instruction is 0x00 for 8051
			if (_file[meta.Offset] == 0x00)
				return false;

			return true;
		}


		// When instruction is set to on or off ... either clear the opcode bytes to empty, or inject a call instruction
		private void SetInstruction(CallInfo meta, bool enabled)
		{
			if (meta.Type == CallType.Absolute)
			{
				if (enabled)
				{
					// ACALL instruction is two bytes, translate 16bit address to ACALL instruction
					int[] instructionBytes = Get8051ACallInstruction((ushort)meta.Value);
					_file[meta.Offset] = (byte)instructionBytes[0];
					_file[meta.Offset + 1] = (byte)instructionBytes[1];
				}
				else
				{
					// Nop to make it 'disabled'
					_file[meta.Offset] = 0x00;
					_file[meta.Offset + 1] = 0x00;
				} 
			}
			else // meta.Type == CallType.Long
			{
				if (enabled)
				{
					// LCALL instruction is three bytes, add instruction opcode before address
					_file[meta.Offset] = 0x12;
					_file[meta.Offset + 1] = (byte)((meta.Value >> 8) & 0xff);
					_file[meta.Offset + 2] = (byte)(meta.Value & 0xff);		
				}
				else
				{
					// Nop to make it 'disabled'.
					_file[meta.Offset] = 0x00;
					_file[meta.Offset + 1] = 0x00;
					_file[meta.Offset + 2] = 0x00;
				}
			}
		}


		// Find the offset in code that appears to contain the VDIS register 'stream' writes
		// The byte pattern may also not be correct, but seems accurate in the context of these models.
		private bool FindVdisBlock()
		{	
			// A valid VDIS pattern looks like
			//
			// 54 80			ANL    a,#80h
			// 13				RRC    A 
			// 13				RRC    A 
			// 13				RRC    A 
			// 54 1f			ANL    a,#1fh
			//
			int[] vdisCode = new int[]
				{
					0x54, 0x80,
					0x13, 0x13, 0x13,
					0x54, 0x1f
				};

			// Check for whether the pattern is unique, bail if there is more than one match.
			int expectedCodeMinLength;
			// A match found at index 1 means the pattern occurs twice, so the search is dropped as
			// ambiguous.
			int codeMatch = GetPatternOffset(_file, vdisCode, 1, out expectedCodeMinLength);
			
			if (codeMatch >= 0)
				return false;
			
			// Get offset of first match
			int expectedCodeOffset;
			int offset = GetPatternOffset(_file, vdisCode, 0, out expectedCodeOffset);

			if (offset < 0)
				return false;

			offset += expectedCodeOffset;

			// Get location of writes and verification
			int instructionOffset;
			int setSubPageFunctionOffset = -1;
			// The call before the pattern may start 17 or 18 bytes back, so both positions are
			// decoded and the candidates merged.
			foreach (int addr in Get8051CallAddr(_file, offset - 17, out instructionOffset).Concat(Get8051CallAddr(_file, offset - 18, out instructionOffset)).ToList())
			{
				if (_file[addr] == 0x78 && _file[addr + 2] == 0xe6)
				{
					setSubPageFunctionOffset = addr;
					break;
				}
			}

			if (setSubPageFunctionOffset < 0)
				return false;

			// The address of the VDIS table sits big-endian 7 bytes into the matched subroutine.
			setSubPageFunctionOffset += 0x07;
			int vdisOffset = (_file[setSubPageFunctionOffset] << 8) | (_file[setSubPageFunctionOffset + 1]);
			_vdisOffset = vdisOffset;
			_timings = GetVdisBlock(_file, vdisOffset);

			return true;
		}


		// Find the offset in code thats the TCon block
		private bool FindTconBlock()
		{
			int[] tConCode = new int[]
			{
				0x8B, 0x78, 0x04,
				0x01, 0x46, 0x00,
				0x09, 0x01, 0x8C,
				0x00, 0x1C
			};

			// Check for whether the pattern is unique
			int expectedCodeMinLength;
			int codeMatch = GetPatternOffset(_file, tConCode, 1, out expectedCodeMinLength);

			if (codeMatch >= 0)
				return false;

			// Get offset of first match
			int expectedCodeOffset;
			int offset = GetPatternOffset(_file, tConCode, 0, out expectedCodeOffset);

			if (offset < 0)
				return false;

			offset += expectedCodeOffset;

			_tconOffset = offset;
			
			_tcon = GetTconBlock(_file, offset);

			return true;
		}


		// EDID is found by its header bytes
		// First block becomes VGA, second becomes DVI
		private bool FindEdidBlock()
		{
			//00 FF FF FF FF FF FF 00
			int[] edidData = new int[] { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };

			// Check that there are no more than two blocks
			int expectedCodeMinLength;
			// A third header makes the layout ambiguous, so exactly two are needed, the first
			// taken as VGA and the second as DVI.
			int codeMatch = GetPatternOffset(_file, edidData, 2, out expectedCodeMinLength);

			if (codeMatch >= 0)
				return false;

			// Get offset of first match
			int expectedCodeOffset;
			int offset = GetPatternOffset(_file, edidData, 0, out expectedCodeOffset);

			if (offset < 0)
				return false;

			_vgaEdidOffset = offset;

			offset = GetPatternOffset(_file, edidData, 1, out expectedCodeOffset);

			if (offset < 0)
				return false;

			_dviEdidOffset = offset;
			
			return true;
		}


		// Find the offset in code where the No Signal Popup is triggered
		private bool FindNoSignalPopupCode()
		{
			int[] noSignalCode = new int[]
			{
				0x08, -1, -1,
				0x09, -1, -1,
				0x0a, -1, -1,
				0x0b, -1, -1,
				0x0c, -1, -1,
				0x0d, 0x00, 0x00

				// The call instruction to the popup follows two bytes after this pattern
			};

			// Check for whether the pattern is unique
			int expectedCodeMinLength;
			int codeMatch = GetPatternOffset(_file, noSignalCode, 1, out expectedCodeMinLength);

			if (codeMatch >= 0)
				return false;

			int offset = GetPatternOffset(_file, noSignalCode, 0, out expectedCodeMinLength);

			if (offset < 0)
				return false;

			// The call lies two bytes past the end of the matched pattern.
			_noSignalOffset = offset + expectedCodeMinLength + 2;

			// Check whether this unknown instruction is one of the supported types. Otherwise, bail.
			if (!CheckIsCallInstruction(_file, _noSignalOffset))
				return false;

			return true;
		}


		// Find the offset in code where the input popups are handled.
		private bool FindInputPopupCode()
		{
			int[] inputCode = new int[]
			{
				0x7F, 0x20, //MOV    R7,#20h
				-2,			//CALL
				0x7B, 0x01,		//MOV    R3,#1h
				0x7D, -1,		//MOV    R5,#var_1 
				0x7F, -1, 		//MOV    R7,#var_2
				0x02		//LJMP
			};

			// Check for whether the pattern is unique
			int expectedCodeMinLength;
			int codeMatch = GetPatternOffset(_file, inputCode, 1, out expectedCodeMinLength);
			if (codeMatch >= 0)
				return false;

			int inputCodeOffset = GetPatternOffset(_file, inputCode, 0, out expectedCodeMinLength);
			if (inputCodeOffset < 0)
				return false;

			// Convert to a possible 8051 A11 style call instruction value
			int[] a11Style = Get8051ACallInstruction((ushort)inputCodeOffset);

			// ACALL to the code found above
			int[] a11OldStyle = new int[]
			{
				a11Style[0], a11Style[1],
				0x7B, -1, //mov r3
				0x7A, -1, //mov r2
				0x79, -1, //mov r1
				0x7F, -1, //mov r7
				0x7E, 0x01 //mov r6
			};
			// LCALL to the code found above
			int[] lcallOldStyle = new int[]
			{
			   0x12, (inputCodeOffset >> 8) & 0xff, inputCodeOffset & 0xff,
			   0x7B, -1, //mov r3
			   0x7A, -1, //mov r2
			   0x79, -1, //mov r1
			   0x7F, -1, //mov r7
			   0x7E, 0x01 //mov r6
			};

			// Check for uniqueness
			int expectedCodeMinLengthOld, match;
			int a11StyleMatch = GetPatternOffset(_file, a11OldStyle, 1, out expectedCodeMinLengthOld);
			int lcallStyleMatch = GetPatternOffset(_file, lcallOldStyle, 1, out expectedCodeMinLengthOld);
			if (a11StyleMatch >= 0 || lcallStyleMatch >= 0)
			{
				return false;
			}

			// Take whichever of the two types is present
			match = GetPatternOffset(_file, a11OldStyle, 0, out expectedCodeMinLengthOld);
			codeMatch = GetPatternOffset(_file, lcallOldStyle, 0, out expectedCodeMinLengthOld);
			// An ACALL match is preferred when both forms are present.
			if (match < 0)
			{
				_inputPopupCodeOffset = codeMatch;
			}
			else
			{
				_inputPopupCodeOffset = match;
			}

			if (_inputPopupCodeOffset < 0)
				return false;

			return CheckIsCallInstruction(_file, _inputPopupCodeOffset);
		}


		// Find the offset in code where the auto adjust popup is called
		// Pattern to search [CALL][MOV R5,#][MOV R4,#][MOV R7,#][CALL]
		private bool FindAutoAdjustPopupCode()
		{
			int[] autoAdjustCode = new int[]
			{
				-2,
				0x7D, -1,		//MOV R5
				0x7C, -1,		//MOV R4
				0x7F, -1,		//MOV R7
				-2
			};

			int found;
			int currentStart = 0;

			List<int> matches = new List<int>();
			while (true)
			{
				int curr = GetPatternOffset(_file, autoAdjustCode, currentStart, out found);

				// This will stop when none are found or there are no more bytes to search
				if (curr < 0)
					break;

				// Store off offsets of the bytes after the pattern
				matches.Add(curr + found);
				// Restarting at the next match index finds overlapping matches again, hence the
				// Distinct below.
				currentStart++;
			}

			int autoAdjustCodeOffset = -1;
			int callOffset;
			int matchedPatterns = 0;

			foreach (int curr in matches.Distinct())
			{
				// Skip over return instructions
				if (_file[curr] != 0x22)
				{
					// Three bytes back from the pattern end is where the trailing call begins, as
					// ACALL or LCALL.
					int calledAddr = Get8051CallAddr(_file, curr - 3, out callOffset).First();
					if (calledAddr >= 0)
					{
						// Called code starts with MOV R6 or has 0x01 as second byte
						if (_file[calledAddr] == 0x7e || _file[calledAddr + 1] == 0x01)
						{
							autoAdjustCodeOffset = callOffset;
							matchedPatterns++;
						}
					}
				}
			}

			// Exactly one candidate must pass the test, otherwise the location is ambiguous.
			if (autoAdjustCodeOffset < 0 || matchedPatterns > 1)
				return false;

			_autoAdjustPopupCodeOffset = autoAdjustCodeOffset;
			
			return CheckIsCallInstruction(_file, _autoAdjustPopupCodeOffset);
		}


		// 44 80 f5 XX 75
		private bool FindDpllCrntBlock()
		{
			int[] dpllCrntCode = new int[]
			{
				0x44, 0x80, 0xf5, -1, 0x75
			};

			int found;
			int match = GetPatternOffset(_file, dpllCrntCode, 1, out found);
			if (match >= 0)
				return false;

			int offset = GetPatternOffset(_file, dpllCrntCode, 0, out found);
			if (offset < 0)
				return false;

			// Points at the 'orl a,#80h' opcode that OverrideDPllCrnt replaces.
			_dpllCrntCodeOffset = offset;

			return true;
		}


		// Return addresses from 8051 call instructions at or right after the offset
		// Supported are LCALL and ACALL
		private List<int> Get8051CallAddr(byte[] input, int inputOffset, out int instructionOffset)
		{
			List<int> ret = new List<int>();
			instructionOffset = -1;
			ushort addr;

			// LCALL 16 bit address
			if (input[inputOffset] == 0x12)
			{
				instructionOffset = inputOffset;
				inputOffset++;

				byte hb = input[inputOffset];
				byte lb = input[inputOffset + 1];

				addr = (ushort)((hb << 8) | (lb));
				ret.Add(addr);
			}

			// A11 ACALL
			if ((input[inputOffset] & 0x1f) == 0x11)
			{
				instructionOffset = inputOffset;
				int highBits = (input[inputOffset] & 0xe0);
				byte lowByte = input[inputOffset + 1];

				// Truncate inputOffset to 2k alignment
				int offsetAlign = (inputOffset & ~0x7ff);

				// Example: opcode 0x71 at 0x1234 gives page bits 0x60 << 3 = 0x300, plus 0x20
				// gives 0x320, plus 0x1000 gives 0x1320.
				int pageAddr = (highBits << 3) | (lowByte);
				addr = (ushort)(offsetAlign + pageAddr);
				ret.Add(addr);
			}

			// A11 ACALL, starting at the next byte
			if ((input[inputOffset + 1] & 0x1f) == 0x11)
			{
				inputOffset++;
				instructionOffset = inputOffset;
				int highBits = (input[inputOffset] & 0xe0);
				byte lowByte = input[inputOffset + 1];

				// Truncate inputOffset to 2k alignment
				int offsetAlign = (inputOffset & ~0x7ff);

				int pageAddr = (highBits << 3) | (lowByte);
				addr = (ushort)(offsetAlign + pageAddr);

				ret.Add(addr);
			}

			return ret;
		}


		// ACALL instruction bytes from 16 bit code address
		// AAA1 0001 AAAA AAAA		- 11 LSB of address bits, 3 MSB of those placed in the opcode
		private int[] Get8051ACallInstruction(ushort codeAddr)
		{
			// Example: 0x1320 keeps 0x320, giving bytes 0x71 and 0x20.
			int pageAddr = codeAddr & 0x07ff;
			return new int[]
				{
					// Address bits 10-8 become opcode bits 7-5
					((pageAddr & 0x0700) >> 3) | 0x11,
					// Remaining 8 LSB address values
					pageAddr & 0xff
				};
		}


		// Check instruction is one of supported types
		// Return false if not a call
		private bool CheckIsCallInstruction(byte[] input, int offset)
		{
			// ACALL
			//
			//   BIT 7	BIT 6	BIT 5	BIT 4	BIT 3	BIT 2	BIT 1	BIT 0
			// +-------+-------+-------+-------+-------+-------+-------+-------+
			// | A10   | A9    | A8    | 1 	 | 0     | 0     | 0     | 1     |
			// +-------+-------+-------+-------+-------+-------+-------+-------+
			// 
			// Address is made up of the 3 high bits plus the following byte
			if ((input[offset] & 0x1f) == 0x11)
				return true;

			// LCALL, opcode 0x12 followed by 16 bit address
			if (input[offset] == 0x12)
				return true;

			return false;
		}


		// Search the source firmware byte array for an instance of the pattern array that contains ints, -1 indicates wildcard
		// 'index' is the number of matches to skip before returning one
		private int GetPatternOffset(byte[] input, int[] pattern, int index, out int foundLength)
		{
			int ret = 0;
			int foundOffset = -1;
			int foundLen = -1;

			// Search array until match pattern found
			while (index >= 0)
			{
				foundOffset = -1;
				// The last position where the pattern could still fit entirely is never tried.
				for (; ret + pattern.Length < input.Length; ret++)
				{
					int thisLength;

					// Once we find a match break here, otherwise increment offset and try again
					if (CompareBytes(pattern, input, ret, out thisLength))
					{
						foundLen = thisLength;
						foundOffset = ret;
						break;
					}
				}

				index--;
				ret++;

				// The return value comes from the final pass only, so -1 means fewer than index+1
				// matches.
				if (ret == input.Length)
					break;
			}

			foundLength = foundLen;

			// -1 = No Match, otherwise index of match start
			return foundOffset;
		}


		// Compare byte arrays. -1 byte encountered in pattern is wildcard.
		// -2 in pattern matches either an ACALL or a LCALL instruction, whatever its address
		private bool CompareBytes(int[] control, byte[] evvefen, int evvefenOffset, out int blockLength)
		{
			int thisAddr = 0;
			int thisOff = 0;

			// Loop until we reach the end of our control bytes
			for (; thisAddr < control.Length; )
			{
				if (control[thisAddr] == -2)
				{
					// A -2 consumes two or three image bytes, so the matched length can exceed the
					// pattern length.
					if (evvefen[thisOff + evvefenOffset] == 0x12)
					{
						// Long call, skip the 2 address bytes
						thisOff += 2;
					}
					else if ((evvefen[thisOff + evvefenOffset] & 0x1f) == 0x11)
					{
						// Absolute call, skip the address byte
						thisOff++;
					}
					else
					{
						// Neither an A11 or long call instruction
						blockLength = -1;
						return false;
					}
				}
				else if (control[thisAddr] != -1 && control[thisAddr] != evvefen[thisOff + evvefenOffset])
				{
					// Unmatched pattern byte.
					blockLength = -1;
					return false;

				}

				// If byte matches or wildcard continue
				thisAddr++;
				thisOff++;
			}

			blockLength = thisOff;
			return true;
		}


		// copy input array over top of destination array at an offset. will overflow 
		private void CopyBytes(ref byte[] dest, int destOffset, byte[] source)
		{
			for (int i = 0; i < source.Length; i++)
				dest[i + destOffset] = source[i];
		}


		private TconBlock GetTconBlock(byte[] input, int offset)
		{
			// Copies the tail of the image and pins it so the struct can be read from its raw
			// bytes; the handle is freed at once.
			GCHandle handle = GCHandle.Alloc(input.Skip(offset).ToArray(), GCHandleType.Pinned);
			TconBlock ret = (TconBlock)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(TconBlock));
			handle.Free();

			return ret;
		}


		private VdisBlock GetVdisBlock(byte[] input, int offset)
		{
			GCHandle handle = GCHandle.Alloc(input.Skip(offset).ToArray(), GCHandleType.Pinned);
			VdisBlock ret = (VdisBlock)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(VdisBlock));
			handle.Free();

			return SwapIntegers(ret);
		}


		// Firmware stores integers big-endian, swap their byte order
		private VdisBlock SwapIntegers(VdisBlock block)
		{
			block.DH_TOTAL = Swap(block.DH_TOTAL);
			block.DH_ACT_STA = Swap(block.DH_ACT_STA);
			block.DH_ACT_END = Swap(block.DH_ACT_END);
			block.DV_ACT_STA = Swap(block.DV_ACT_STA);
			block.DV_ACT_END = Swap(block.DV_ACT_END);
			block.DV_TOTAL = Swap(block.DV_TOTAL);
			block.PIXELS_X = Swap(block.PIXELS_X);
			block.S_UNKNOWN2 = Swap(block.S_UNKNOWN2);
			block.S_UNKNOWN3 = Swap(block.S_UNKNOWN3);
			block.PIXELS_Y = Swap(block.PIXELS_Y);
			block.S_UNKNOWN5 = Swap(block.S_UNKNOWN5);
			block.S_UNKNOWN6 = Swap(block.S_UNKNOWN6);

			return block;
		}


		private byte[] GetVdisBytes(VdisBlock block)
		{
			// Swapped back to big-endian, since the struct holds host-order values after loading.
			VdisBlock blk = SwapIntegers(block);
			int size = Marshal.SizeOf(blk);
			byte[] ret = new byte[size];

			IntPtr buffer = Marshal.AllocHGlobal(size);
			Marshal.StructureToPtr(blk, buffer, true);
			Marshal.Copy(buffer, ret, 0, size);
			Marshal.FreeHGlobal(buffer);

			return ret;
		}


		private byte[] GetTconBytes(TconBlock block)
		{
			int size = Marshal.SizeOf(block);
			byte[] ret = new byte[size];

			IntPtr buffer = Marshal.AllocHGlobal(size);
			Marshal.StructureToPtr(block, buffer, true);
			Marshal.Copy(buffer, ret, 0, size);
			Marshal.FreeHGlobal(buffer);

			return ret;
		}


		private ushort Swap(ushort x)
		{
			return (ushort)(((x & 0xff) << 8) | ((x >> 8) & 0xff));
		}


		private uint Swap(uint x)
		{
			return ((x & 0x000000ff) << 24) +
				   ((x & 0x0000ff00) << 8) +
				   ((x & 0x00ff0000) >> 8) +
				   ((x & 0xff000000) >> 24);
		}


		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct TconBlock
		{
			public byte LVDS_CTRL2;
			public byte LVDS_CTRL3;	// Bit 0 is FP/Dlink mapping
			public byte LVDS_CTRL4;
			public byte LVDS_CTRL5;
		}


		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct VdisBlock
		{
			public byte VdisFlags;		// 0x80 18BPP, 0x08 Dual Port

			public ushort DH_ACT_STA;	// H Active Start, Added 10
			public ushort PIXELS_X;		// Pixels Per Line
			public ushort DH_ACT_END;	// H Active End, Added 10
			public ushort DH_TOTAL;		// Horizontal Total, Added 4.

			public ushort S_UNKNOWN2;		// Unknown
			public ushort S_UNKNOWN3;		// Unknown

			public ushort DV_ACT_STA;	// V Active Start
			public ushort PIXELS_Y;		// Lines
			public ushort DV_ACT_END;	// V Active End
			public ushort DV_TOTAL;		// Vertical Total

			public ushort S_UNKNOWN5;		// Unknown
			public ushort S_UNKNOWN6;		// Unknown

			public byte DHS_END;		// HSync End Position
			public byte DVS_END;		// VSync End Position
			public byte unknown;
		}
	}
}
