/*
 * Exception for a failed RTF write, carrying the offending value in Value.
 */
using System;

namespace C1.C1Rtf
{
	internal class RtfWriteException : Exception
	{
		public object Value;

		public RtfWriteException(string msg, object value)
			: base(msg)
		{
			Value = value;
		}
	}
}
