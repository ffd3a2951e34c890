using System;
using System.Security.Cryptography;
using System.Text;

namespace C1.C1Pdf
{
	/// <summary>
	/// The standard security handler (revision 3): passwords and permissions, 128-bit RC4 keys
	/// made with MD5. A document is encrypted when a password is set or a permission is denied.
	/// </summary>
	internal class PdfSecurity
	{
		// the 32-byte padding string of the standard security handler
		static readonly byte[] _padding = new byte[]
		{
			0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
			0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A,
		};
		const int KeyLength = 16;

		string _userPassword;
		string _ownerPassword;
		bool _allowPrint;
		bool _allowCopyContent;
		bool _allowEditContent;
		bool _allowEditAnnotations;

		// set by Prepare for one save
		internal byte[] _fileID;
		byte[] _key;
		byte[] _o;
		byte[] _u;
		int _p;

		internal PdfSecurity()
		{
			_allowPrint = _allowCopyContent = _allowEditContent = _allowEditAnnotations = true;
		}

		public string UserPassword
		{
			get { return _userPassword == null ? string.Empty : _userPassword; }
			set { _userPassword = value; }
		}
		public string OwnerPassword
		{
			get { return _ownerPassword == null ? string.Empty : _ownerPassword; }
			set { _ownerPassword = value; }
		}
		public bool AllowPrint
		{
			get { return _allowPrint; }
			set { _allowPrint = value; }
		}
		public bool AllowCopyContent
		{
			get { return _allowCopyContent; }
			set { _allowCopyContent = value; }
		}
		public bool AllowEditContent
		{
			get { return _allowEditContent; }
			set { _allowEditContent = value; }
		}
		public bool AllowEditAnnotations
		{
			get { return _allowEditAnnotations; }
			set { _allowEditAnnotations = value; }
		}

		internal bool IsEncrypted
		{
			get
			{
				return UserPassword.Length > 0 || OwnerPassword.Length > 0 ||
					!_allowPrint || !_allowCopyContent || !_allowEditContent || !_allowEditAnnotations;
			}
		}

		/// <summary>
		/// Makes the file identifier and, for a secured document, the O and U entries and the
		/// document key.
		/// </summary>
		internal void Prepare(PdfDocumentInfo info)
		{
			using (MD5 md5 = MD5.Create())
			{
				string seed = string.Format("{0}|{1}|{2}", DateTime.Now.Ticks, info.Title, Guid.NewGuid());
				_fileID = md5.ComputeHash(Encoding.UTF8.GetBytes(seed));
			}
			_key = null;
			if (!IsEncrypted)
				return;

			// permission bits 3 print, 4 modify, 5 copy, 6 annotations; 9 to 12 are their
			// revision 3 companions (fill forms, extract, assemble, high quality print); the
			// reserved high bits stay set
			int p = unchecked((int)0xFFFFF0C0);
			if (_allowPrint) p |= 4 | 2048;
			if (_allowEditContent) p |= 8 | 1024;
			if (_allowCopyContent) p |= 16 | 512;
			if (_allowEditAnnotations) p |= 32 | 256;
			_p = p;

			byte[] user = Pad(UserPassword);
			byte[] owner = Pad(OwnerPassword.Length > 0 ? OwnerPassword : UserPassword);
			using (MD5 md5 = MD5.Create())
			{
				// O: the padded user password encrypted with a key from the owner password
				byte[] hash = md5.ComputeHash(owner);
				for (int i = 0; i < 50; i++)
					hash = md5.ComputeHash(hash, 0, KeyLength);
				byte[] okey = new byte[KeyLength];
				Array.Copy(hash, okey, KeyLength);
				_o = RC4Rounds(okey, user);

				// document key from the user password, O, P and the file identifier
				byte[] buf = new byte[32 + 32 + 4 + _fileID.Length];
				Array.Copy(user, 0, buf, 0, 32);
				Array.Copy(_o, 0, buf, 32, 32);
				buf[64] = (byte)p;
				buf[65] = (byte)(p >> 8);
				buf[66] = (byte)(p >> 16);
				buf[67] = (byte)(p >> 24);
				Array.Copy(_fileID, 0, buf, 68, _fileID.Length);
				hash = md5.ComputeHash(buf);
				for (int i = 0; i < 50; i++)
					hash = md5.ComputeHash(hash, 0, KeyLength);
				_key = new byte[KeyLength];
				Array.Copy(hash, _key, KeyLength);

				// U: hash of the padding and the identifier, encrypted 20 times, then 16 filler bytes
				byte[] ubuf = new byte[32 + _fileID.Length];
				Array.Copy(_padding, ubuf, 32);
				Array.Copy(_fileID, 0, ubuf, 32, _fileID.Length);
				byte[] u = RC4Rounds(_key, md5.ComputeHash(ubuf));
				_u = new byte[32];
				Array.Copy(u, _u, 16);
			}
		}

		/// <summary>
		/// Encrypts a string or stream of an object with the object's key (generation 0).
		/// </summary>
		internal byte[] Encrypt(byte[] data, int objID)
		{
			byte[] buf = new byte[KeyLength + 5];
			Array.Copy(_key, buf, KeyLength);
			buf[KeyLength] = (byte)objID;
			buf[KeyLength + 1] = (byte)(objID >> 8);
			buf[KeyLength + 2] = (byte)(objID >> 16);
			byte[] hash;
			using (MD5 md5 = MD5.Create())
				hash = md5.ComputeHash(buf);
			// the object key is n + 5 bytes long, at most 16
			byte[] key = new byte[Math.Min(KeyLength + 5, 16)];
			Array.Copy(hash, key, key.Length);
			return RC4(key, data);
		}

		internal int Write(C1PdfDocumentBase doc)
		{
			int id = doc.BeginObj("Encrypt");
			doc.BeginDict();
			doc.AddDictEntry("Filter", "/Standard");
			doc.AddDictEntry("V", 2);
			doc.AddDictEntry("R", 3);
			doc.AddDictEntry("Length", KeyLength * 8);
			doc.AddDictEntry("O", C1PdfDocumentBase.FmtHex(_o));
			doc.AddDictEntry("U", C1PdfDocumentBase.FmtHex(_u));
			doc.AddDictEntry("P", _p);
			doc.EndDict();
			doc.EndObj();
			return id;
		}

		static byte[] Pad(string password)
		{
			byte[] pwd = Encoding.GetEncoding("ISO-8859-1").GetBytes(password);
			byte[] result = new byte[32];
			int n = Math.Min(32, pwd.Length);
			Array.Copy(pwd, result, n);
			Array.Copy(_padding, 0, result, n, 32 - n);
			return result;
		}

		// RC4 with the key, then 19 more times with each key byte XORed with the round number
		static byte[] RC4Rounds(byte[] key, byte[] data)
		{
			byte[] result = RC4(key, data);
			byte[] k = new byte[key.Length];
			for (int i = 1; i <= 19; i++)
			{
				for (int j = 0; j < key.Length; j++)
					k[j] = (byte)(key[j] ^ i);
				result = RC4(k, result);
			}
			return result;
		}

		internal static byte[] RC4(byte[] key, byte[] data)
		{
			byte[] s = new byte[256];
			for (int i = 0; i < 256; i++)
				s[i] = (byte)i;
			for (int i = 0, j = 0; i < 256; i++)
			{
				j = (j + s[i] + key[i % key.Length]) & 0xFF;
				byte t = s[i]; s[i] = s[j]; s[j] = t;
			}
			byte[] result = new byte[data.Length];
			for (int n = 0, i = 0, j = 0; n < data.Length; n++)
			{
				i = (i + 1) & 0xFF;
				j = (j + s[i]) & 0xFF;
				byte t = s[i]; s[i] = s[j]; s[j] = t;
				result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
			}
			return result;
		}
	}
}
