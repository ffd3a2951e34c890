/*
 * Parses a BIFF formula cell record into a cached result value plus raw formula token bytes, and
 * groups such formulas per sheet. The BiffReader constructor reads the formula record, then an
 * optional SHRFMLA record that follows it, and for string results the following STRINGRESULT
 * record, so the reader ends up past all of them.
 */
using System;
using System.Collections.ObjectModel;

namespace C1.C1Excel
{
	/// <summary>
	/// Holds the formulas of one sheet; Book comes from that sheet and is null when no sheet was
	/// given.
	/// </summary>
	internal class SharedFormulaCollection : Collection<BiffFormula>
	{
		internal XLSheet _sheet;

		internal SharedFormulaCollection(XLSheet sheet)
		{
			_sheet = sheet;
		}

		public XLSheet Sheet
		{
			get { return _sheet; }
		}

		public C1XLBook Book
		{
			get { return _sheet == null ? null : _sheet.Book; }
		}
	}

	internal class BiffFormula
	{
		private byte[] _data;
		private byte[] _sharedData;
		internal C1XLBook _book;

		private FormulaFlags _options;
		private object _value;

		internal BiffFormula(C1XLBook book)
		{
			_book = book;
		}

		internal BiffFormula(string formula)
		{
			_value = formula;
		}

		internal BiffFormula(C1XLBook book, BiffReader br)
			: this(book)
		{
			// 1) Read the formula record
			// Byte 6: boolean == 1, error == 2, stringoffset == 0
			// bytes 12-13: 0xFFFF
			byte rtype = br.ReadByte();
			br.ReadByte();
			byte rdata = br.ReadByte();
			br.ReadBytes(3);
			ushort s1 = br.ReadUInt16();

			//rows or boolean value or errorvalue or stringoffset
			if (s1 != 0xFFFF)
			{
				// A numeric result fills all 8 bytes from offset 6, where the type byte was read,
				// so the caller must already have consumed exactly the first 6 bytes of the
				// record.
				br.Position = 6;
				_value = br.ReadDouble();
			}
			else
			{
				// The 0xFFFF marker means the first byte gives the kind: 0 string (empty until
				// STRINGRESULT replaces it), 1 boolean, 2 error code, 3 empty; any other kind
				// leaves the value null.
				switch (rtype)
				{
					case 0:
						_value = "";
						break;
					case 1:
						_value = rdata == 0 ? false : true;
						break;
					case 2:
						_value = XLCell.GetErrorValue(rdata);
						break;
					case 3:
						_value = null;
						break;
				}
			}

			Options = (FormulaFlags)br.ReadUInt16();
			// Four bytes are skipped; everything left in the record is kept as the formula's token
			// bytes.
			br.ReadUInt32();
			int len = (int)(br.Size - br.Position);
			_data = br.ReadBytes(len);

			// 2) Shared properties come in SHRFMLA object
			if (br.PeekCode() == BiffCode.SHRFMLA)
			{
				// The SHRFMLA record becomes current, and its whole remaining body is kept as
				// shared data.
				br.Read();

				len = (int)(br.Size - br.Position);
				_sharedData = br.ReadBytes(len);
			}

			//3) Read a string result if necessary
			if (s1 == 0xFFFF && rtype == 0)
			{
				br.Read();
				if (br.Code == BiffCode.STRINGRESULT)
					_value = br.ReadString();
			}
		}

		internal byte[] Data
		{
			get
			{
				if (_data == null)
					return null;
				return _data;
			}
			set
			{
				_data = value;
			}
		}

		internal byte[] SharedData
		{
			get
			{
				if (_sharedData == null)
					return null;
				return _sharedData;
			}
			set
			{
				_sharedData = value;
			}
		}

		internal FormulaFlags Options
		{
			get
			{
				return _options;
			}
			set
			{
				_options = value;
			}
		}

		public object Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		public string Text
		{
			get
			{
				if (!(_value is string))
					return string.Empty;

				return (string)_value;
			}
		}

		internal bool IsShared
		{
			get { return false; }
		}

		internal bool IsParentShared
		{
			get { return false; }
		}
	}
}
