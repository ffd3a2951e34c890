using System;
using System.IO;
using System.Text;
using System.Collections;
using C1.C1Zip;

namespace C1.TalleRen
{
	// this class makes it easier to export text files that are often
	// disproportionately large
	internal class ExportStream
	{
		string _fileName;
		Stream _stream;
		C1ZStreamWriter _zsw;
		StreamWriter _sw;
		MemoryStream _ms;
		/// <summary>
		/// Text is buffered compressed in memory; Close streams it out line by line and applies the
		/// replacements, avoiding seeks in the middle of the output.
		/// </summary>
		Hashtable _replacements;	// in for faster exports: the Close has to copy
									// the whole file twice - inserts are extremely
									// slow when using middle-of-stream seeks...
		Encoding _encoding;

		internal ExportStream(string fileName)
		{
			_fileName = fileName;
			Init();
		}

		internal ExportStream(Stream stream)
		{
			_stream = stream;
			Init();
		}

		void Init()
		{
			_ms = new MemoryStream();
			_zsw = new C1ZStreamWriter(_ms);
			// Close reads _ms again after flushing, so the compressor must not close it.
			_zsw.OwnsBaseStream = false;
			_sw = new StreamWriter(_zsw);
			// Used only for the final output; the buffered text goes through the StreamWriter's
			// own default encoding.
			_encoding = Encoding.Default;
		}

		internal string FileName
		{
			get { return _fileName; }
		}

		internal Encoding Encoding
		{
			get 
			{ 
				return _encoding; 
			}
			set 
			{ 
				_encoding = value; 
			}
		}

		internal StreamWriter GetStreamWriter()
		{
			return _sw;
		}

		internal void Close()
		{
			_sw.Flush();
			_zsw.Flush();
			_ms.Position = 0;

			_sw = null;
			if (_fileName != null)
				_stream = new FileStream(_fileName, FileMode.Create);

			C1ZStreamReader zsr = new C1ZStreamReader(_ms);
			StreamReader sr = new StreamReader(zsr);
			StreamWriter sw = new StreamWriter(_stream, _encoding);

			// ReadLine drops the original line endings, and WriteLine then writes CRLF after every
			// line, including the last.
			string s = sr.ReadLine();
			while (s != null)
			{
				if (_replacements != null)
				{
					// A replacement is applied within a line, so a key that crosses a line break
					// is never matched; when keys overlap, the order of the Hashtable decides the
					// outcome.
					foreach (string str in _replacements.Keys)
						s = s.Replace(str, (string)_replacements[str]);
				}
				sw.WriteLine(s);
				s = sr.ReadLine();
			}

			sw.Flush();
			_ms.Close();
			if (_fileName != null)
				_stream.Close();
		}

		// replace text later, when we know what it is
		// (the replace is very slow, so try to make it as small
		// as possible - in the case of RTF, this is how fonts are handled)
		internal void Replace(string find, string replace)
		{
			if (_replacements == null)
				_replacements = new Hashtable();
			// Hashtable.Add throws if the same key is registered twice.
			_replacements.Add(find, replace);
		}

		// register all the given replacements, then close the stream
		internal void Close(IDictionary replacements)
		{
			if (replacements != null && replacements.Count > 0)
			{
				foreach (string str in replacements.Keys)
					Replace(str, (string)replacements[str]);
			}
			Close();
		}
	}
}
