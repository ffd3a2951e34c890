/*
 * Holds one BIFF record's code and raw bytes; Internal marks records built in code, which
 * OpaqueRecordList.Save removes after writing them.
 */
using System;

namespace C1.C1Excel
{
	/// <summary>
	/// Summary description for OpaqueRecord.
	/// </summary>
	internal class OpaqueRecord
	{
		public readonly BiffCode Code;
		public readonly byte[] Buffer;
		public readonly bool Internal;

		internal OpaqueRecord(BiffCode code, byte[] buffer)
		{
			Internal = true;
			Code = code;
			Buffer = buffer;
		}

		public OpaqueRecord(BiffReader br)
		{
			Internal = false;
			Code = br.Code;
			Buffer = br.CopyBuffer();
		}
	}
}
