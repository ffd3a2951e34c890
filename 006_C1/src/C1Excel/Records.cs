/*
 * Builds BIFF BOF and STYLE records from values or from the current record of a BiffReader, and
 * writes each back as one record through BiffWriter's Open, Write and Close.
 */
namespace C1.C1Excel
{
	#region Record classes

	// High-level tools for reading and writing BIFF records in Excel (BIFF) format.
	// WARNING! common.BiffRecordTypes _NEVER_ implement Dispose! (to allow cloning...)

	// BOF
	internal class BiffRecordBOF // 809
	{
		//struct
		const short _size = 16;
		short _version;			//2
		short _dt;				//2
		short _rupBuild;		//2
		short _rupYear;			//2
		uint _bfh;				//4
		uint _sfo;				//4

		internal BiffRecordBOF(StreamType streamType)
		{
			_version = 0x600;
			_dt = (short)streamType;
			_rupBuild = 3515;
			_rupYear = 1996;
			_bfh = 16577;
			_sfo = 0x106;
		}
		internal BiffRecordBOF(BiffReader br)
		{
			_version = br.ReadInt16();
			_dt = br.ReadInt16();
			// The first two shorts are always read; the two uint fields are read only when the
			// record holds at least 16 bytes, otherwise they stay zero.
			if (br._size >= 4)
			{
				_rupBuild = br.ReadInt16();
				_rupYear = br.ReadInt16();
			}
			if (br._size >= 16)
			{
				_bfh = br.ReadUInt32();
				_sfo = br.ReadUInt32();
			}
		}

		/// <summary>
		/// Save writes the full 16-byte form in the order the fields are read.
		/// </summary>
		internal void Save(BiffWriter bw)
		{
			bw.Open(BiffCode.BOF);
			bw.Write(_version);
			bw.Write(_dt);
			bw.Write(_rupBuild);
			bw.Write(_rupYear);
			bw.Write(_bfh);
			bw.Write(_sfo);
			bw.Close();
		}

		internal StreamType StreamType
		{
			get { return (StreamType)_dt; }
		}

		/// <summary>
		/// True for version 0x600, which the StreamType constructor sets.
		/// </summary>
		internal bool IsExcel97
		{
			get { return _version == 0x600; }
		}
	}

	// STYLE

	internal class BiffRecordStyle
	{
		//struct
		internal ushort _ixfe;		//2 
		internal byte _istyBuiltIn;	//1 
		internal byte _iLevel;		//1 

		/// <summary>
		/// The 4-byte body is read in the order Save writes it.
		/// </summary>
		internal BiffRecordStyle(BiffReader br)
		{
			_ixfe = br.ReadIXFE();
			_istyBuiltIn = br.ReadByte();
			_iLevel = br.ReadByte();
		}

		internal BiffRecordStyle(uint ixfe, int isstyBuiltIn, int iLevel)
		{
			_ixfe = (ushort)ixfe;
			_istyBuiltIn = (byte)isstyBuiltIn;
			_iLevel = (byte)iLevel;
		}

		internal void Save(BiffWriter bw)
		{
			bw.Open(BiffCode.STYLE);
			bw.Write(_ixfe);					//2 
			bw.Write(_istyBuiltIn);				//1 
			bw.Write(_iLevel);					//1 
			bw.Close();
		}
	}
	#endregion
}
