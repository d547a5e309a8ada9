/*
 * Manages a firmware set made of one or two bank images plus an RTDIspSet description stored as
 * XML beside them. LoadXml reads the XML first and then loads the bank files it names from the
 * XML's own directory, loading bank 1 only for RTD2120. SetupEditor hands bank 0 to the editor for
 * software family 1. After that succeeds, each save first replaces bank 0 with the editor's
 * output. Saves write the XML and then the bank files, and record where they went so a later plain
 * SaveXml reuses those paths.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace IxneTec {
	/// <summary>
	/// RTD2120 is the only device with fixed bank sizes and a required bank 1.
	/// </summary>
	[Serializable]
	public enum Device {
		RTD2120,
		RTD2660,
		NT68667
	}

	public class EVVEFENSet {
		private byte[] _bank0Image = null;
		private byte[] _bank1Image = null;
		private EVVEFENFirmwareEditor _editor;
		/// <summary>
		/// Becomes true only after SetupEditor succeeds, and from then on UpdateSet takes bank 0
		/// from the editor.
		/// </summary>
		private bool _editorOK;
		private RTDIspSet _set;

		public byte[] Bank0Image {
			get { return _bank0Image; }
		}

		public byte[] Bank1Image {
			get { return _bank1Image; }
		}

		public string SetDirectory {
			get;
			private set;
		}

		public string SetFilename {
			get;
			private set;
		}

		public string SetName {
			get { return Path.GetFileNameWithoutExtension(SetFilename); }
		}

		public string Bank0Filename {
			get;
			private set;
		}

		public string Bank1Filename {
			get;
			private set;
		}

		public EVVEFENFirmwareEditor Editor {
			get { return _editor; }
		}

		public EVVEFENSet() {
			_editor = new EVVEFENFirmwareEditor();
			_set = new RTDIspSet();
			// A new set defaults to RTD2120, so bank 0 must be exactly 65536 bytes until Device is
			// changed.
			_set.Device = Device.RTD2120;
			_editorOK = false;
		}

		public bool CanProgram {
			get {
				switch (_set.Device) {
				case Device.RTD2120:
					// RTD2120 needs both banks, at most 64 KiB and 32 KiB, while other devices
					// need only bank 0 of any size.
					return _bank0Image != null && _bank0Image.Length <= 64 * 1024 && _bank1Image != null && _bank1Image.Length <= 32 * 1024;
				default:
					return _bank0Image != null;
				}
			}
		}

		public bool CanEdit {
			get { return _editorOK; }
		}

		public Device Device {
			get {
				return _set.Device;
			}
			set {
				_set.Device = value;
			}
		}

		public void LoadBank0(string fileName) {
			FileInfo fi = new FileInfo(fileName);
			if (!fi.Exists)
				throw new Exception("No such file");
			// Only RTD2120 checks the bank 0 size: a 65536-byte file passes and a 65535-byte file
			// throws.
			if (_set.Device == Device.RTD2120 && fi.Length != 64 * 1024)
				throw new Exception("File is wrong length (should be 65536 bytes)");
			using (BinaryReader br = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read))) {
				_bank0Image = br.ReadBytes((int)fi.Length);
				Bank0Filename = Path.GetFileName(fileName);
			}
		}

		public void LoadBank1(string fileName) {
			if (_set.Device == Device.RTD2660)
				throw new Exception("RTD2660 does not support Bank 1");
			FileInfo fi = new FileInfo(fileName);
			if (!fi.Exists)
				throw new Exception("No such file");
			// Every device that accepts bank 1 requires exactly 32768 bytes.
			if (fi.Length != 32 * 1024)
				throw new Exception("File is wrong length (should be 32768 bytes)");
			using (BinaryReader br = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read))) {
				_bank1Image = br.ReadBytes(32 * 1024);
				Bank1Filename = Path.GetFileName(fileName);
			}
		}

		public void LoadXml(string fileName) {
			XmlSerializer serializer = new XmlSerializer(typeof(RTDIspSet));
			using (StreamReader reader = new StreamReader(fileName)) {
				// This replaces the whole description, Device included, so the length checks in
				// the bank loads below follow the loaded device.
				_set = (RTDIspSet)serializer.Deserialize(reader);
			}
			string path = Path.GetDirectoryName(fileName);
			FileInfo fi = new FileInfo(fileName);
			if (!fi.Exists)
				throw new Exception("No such file");
			// Bank file names in the XML are relative to the XML file's directory.
			LoadBank0(Path.Combine(path, _set.Bank0Image.FileName));
			if (_set.Device == Device.RTD2120) {
				LoadBank1(Path.Combine(path, _set.Bank1Image.FileName));
			}
			SetFilename = Path.GetFileName(fileName);
			SetDirectory = Path.GetDirectoryName(fileName);
		}

		public void SaveXml() {
			// Editor changes must reach bank 0 before anything is written.
			UpdateSet();
			string setPath = Path.Combine(SetDirectory, SetFilename);
			string bank0 = Path.Combine(SetDirectory, Bank0Filename);
			// A set without a bank 1 file, such as an RTD2660 set, has no bank 1 path.
			string bank1 = Bank1Filename == null ? null : Path.Combine(SetDirectory, Bank1Filename);
			SaveXml(setPath, bank0, bank1);
		}

		public void SaveXmlAs(string fileName) {
			UpdateSet();
			string setName = Path.GetFileNameWithoutExtension(fileName);
			// Save As names the banks after the set, so saving foo.xml writes foo.bn0 and foo.bn1.
			string bank0 = Path.Combine(Path.GetDirectoryName(fileName), setName + ".bn0");
			string bank1 = Path.Combine(Path.GetDirectoryName(fileName), setName + ".bn1");
			SaveXml(fileName, bank0, bank1);
		}

		private void SaveXml(string fileName, string bank0Path, string bank1Path) {
			// Only bare file names go into the XML, matching how LoadXml resolves them against the
			// set's directory.
			_set.Bank0Image.FileName = Path.GetFileName(bank0Path);
			// Bank 1 is named and written only when the set holds a bank 1 image.
			if (_bank1Image != null)
				_set.Bank1Image.FileName = Path.GetFileName(bank1Path);
			//Write the xml to an xmldocument with indenting
			XmlDocument doc = new XmlDocument();
			XmlSerializer serializer = new XmlSerializer(_set.GetType());
			using (MemoryStream ms = new MemoryStream()) {
				serializer.Serialize(ms, _set);
				ms.Position = 0;
				doc.Load(ms);
				doc.Save(fileName);
				ms.Close();
			}
			File.WriteAllBytes(bank0Path, _bank0Image); //Bank 0
			if (_bank1Image != null)
				File.WriteAllBytes(bank1Path, _bank1Image); //Bank 1
			// These become the targets for the next plain SaveXml.
			SetDirectory = Path.GetDirectoryName(fileName);
			SetFilename = Path.GetFileName(fileName);
			Bank0Filename = Path.GetFileName(bank0Path);
			if (_bank1Image != null)
				Bank1Filename = Path.GetFileName(bank1Path);
		}

		private void UpdateSet() {
			if (_editorOK) {
				// Editor output replaces the bank 0 image wholesale.
				_bank0Image = Editor.Save();
			}
		}

		public bool SetupEditor() {
			// Any other software family turns editing off and leaves the set's Editor value
			// untouched.
			if (_set.SoftwareFamily == 1)
				_editorOK = _editor.Load(_bank0Image, _set.Editor);
			else {
				_editorOK = false;
				return false;
			}
			// The value is copied back even when Load fails, so the next save serializes it.
			_set.Editor = _editor.Editor;
			return _editorOK;
		}
	}
}
