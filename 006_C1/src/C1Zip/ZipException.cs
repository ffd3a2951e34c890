using System;

namespace C1.C1Zip
{
	/// <summary>
	/// Thrown when a zip file is corrupted, not a zip file, or an entry cannot be read (a missing or
	/// wrong password included). <see cref="FileName"/> names the zip file or entry concerned.
	/// </summary>
	internal class ZipException : Exception
	{
		private string _fileName;

		public ZipException(string message)
			: base(message)
		{
		}

		public ZipException(string message, string fileName)
			: base(message)
		{
			_fileName = fileName;
		}

		public ZipException(string message, string fileName, Exception innerException)
			: base(message, innerException)
		{
			_fileName = fileName;
		}

		/// <summary>
		/// Name of the zip file or of the entry the error concerns; null when not given.
		/// </summary>
		public string FileName
		{
			get { return _fileName; }
		}
	}
}
