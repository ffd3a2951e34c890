/*
 * Holds a pass count and a file length that are fixed when the object is built, plus a PassRequest
 * flag. The flag starts false and any caller can set it later.
 */
namespace C1.C1Pdf
{
	internal class CurrentPass
	{
		private int _passCount;
        private long _fileLength;
        private bool _passRequest = false;

		internal CurrentPass(int count, long length)
		{
			_fileLength = length;
			_passCount = count;
		}

		public int PassCount
		{
			get
			{
				return _passCount;
			}
		}

        public long FileLength
        {
            get
            {
                return _fileLength;
            }
        }

        public bool PassRequest
        {
            get
            {
                return _passRequest;
            }
            set
            {
                _passRequest = value;
            }
        }
	}
}
