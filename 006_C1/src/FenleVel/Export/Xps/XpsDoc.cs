/*
 * Builds an XPS package, either on a MemoryStream or in a named file, and exposes it first for
 * writing and later for reading. The writers must be nested in order: AddFixedDocumentSequence,
 * AddFixedDocument, AddFixedPage, then PageBegin, page markup through XmlWriter plus images and
 * fonts, PageEnd, and the matching Commit calls innermost first. Each Add reads the writer stored
 * by the level above, so a skipped level leaves a null field. Outline entries are queued and
 * written as a document structure part when the fixed document is committed. Commit ends writing,
 * and ReadableDocument then reopens the package for viewing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Windows.Xps.Packaging;
using System.Xml;

namespace C1.FenleVel.Export.Xps
{
	internal class XpsDoc
	{
		/// <summary>
		/// Stays empty for the in-memory constructor; Commit uses an empty name to keep the package
		/// open on its stream.
		/// </summary>
		private string _filename = string.Empty;
		private XpsDocument _xpsDocument;
		/// <summary>
		/// Set by the first Commit, so later Commit calls, including the one made by every
		/// ReadableDocument read, do nothing.
		/// </summary>
		private bool _xpsDocumentWritten;
		private Package _package;
		private Stream _stream;
		private IXpsFixedDocumentSequenceWriter _fdSequenceWriter;
		private IXpsFixedDocumentWriter _fdWriter;
		private IXpsFixedPageWriter _fpWriter;
		private XpsStructure _xpsStructure;

		private abstract class OutlineEntryBase
		{
			public int Level;
			public string Description;
			public OutlineEntryBase(int level, string description)
			{
				Level = level;
				Description = description;
			}
		}

		private class OutlineEntryPage : OutlineEntryBase
		{
			public int PageIndex;
			public OutlineEntryPage(int level, string description, int pageIndex)
				: base(level, description)
			{
				PageIndex = pageIndex;
			}
		}

		/// <summary>
		/// Null until the first AddOutlineEntry; written and then cleared when the current fixed
		/// document is committed.
		/// </summary>
		private List<OutlineEntryBase> _outlineEntries;
		public XpsDoc()
		{
			// The package lives on this stream for the object's whole life, so it can be read back
			// after Commit without a file.
			_stream = new MemoryStream();
			_package = Package.Open(_stream, FileMode.OpenOrCreate);
			_xpsDocument = new XpsDocument(_package);
		}
		public XpsDoc(string filename)
		{
			_filename = filename;
			_package = Package.Open(_filename);
			_xpsDocument = new XpsDocument(_package);
		}

		/// <summary>
		/// Becomes null after Commit, so it is only usable while writing.
		/// </summary>
		public XpsDocument WritableDocument
		{
			get 
			{ 
				return _xpsDocument; 
			}
		}

		/// <summary>
		/// Incremented on each reopen so every package registered in PackageStore gets its own URI;
		/// shared by all instances.
		/// </summary>
		static int s_packageStoreDocIndex;
		public XpsDocument ReadableDocument
		{
			get
			{
				// Closes the writing document first, so on the first read _xpsDocument is null and
				// the package is reopened; later reads return the cached document.
				Commit();
				if (_xpsDocument == null)
				{
					if (_package == null)
					{
						// Only reached in file mode, where Commit closed the package; the
						// in-memory package stays open.
						_package = Package.Open(_filename, FileMode.Open);
					}
					Uri packageStoreUri = new Uri("http://preview.example/in.memory.document" + s_packageStoreDocIndex++ + "", UriKind.Absolute);
					// The package is registered before the XpsDocument is built, because the
					// document is opened through this PackageStore URI.
					PackageStore.AddPackage(packageStoreUri, _package);
					_xpsDocument = new XpsDocument(_package, System.IO.Packaging.CompressionOption.Maximum, packageStoreUri.ToString());
				}
				return _xpsDocument;
			}
		}
		public IXpsFixedDocumentSequenceWriter FixedDocumentSequenceWriter
		{
			get 
			{ 
				return _fdSequenceWriter; 
			}
		}
		public IXpsFixedDocumentWriter FixedDocumentWriter
		{
			get 
			{ 
				return _fdWriter; 
			}
		}
		public IXpsFixedPageWriter FixedPageWriter
		{
			get 
			{ 
				return _fpWriter; 
			}
		}
		/// <summary>
		/// Throws outside an open page, since _fpWriter is null before AddFixedPage and after
		/// CommitFixedPage.
		/// </summary>
		public XmlWriter XmlWriter
		{
			get 
			{ 
				return _fpWriter.XmlWriter; 
			}
		}
		public void Commit()
		{
			if (!_xpsDocumentWritten)
			{
				_xpsDocument.Close();
				_xpsDocument = null;
				// Flushing writes the parts into the stream or file; a file package is then closed
				// and set to null so ReadableDocument reopens it.
				_package.Flush();
				if (!string.IsNullOrEmpty(_filename))
				{
					_package.Close();
					_package = null;
				}
				_xpsDocumentWritten = true;
			}
		}
		public IXpsFixedDocumentSequenceWriter AddFixedDocumentSequence()
		{
			_fdSequenceWriter = _xpsDocument.AddFixedDocumentSequence();
			return _fdSequenceWriter;
		}
		public void CommitFixedDocumentSequence()
		{
			_fdSequenceWriter.Commit();
			_fdSequenceWriter = null;
		}
		public IXpsFixedDocumentWriter AddFixedDocument()
		{
			_fdWriter = _fdSequenceWriter.AddFixedDocument();
			return _fdWriter;
		}
		public void CommitFixedDocument()
		{
			// The outline has to be written before _fdWriter is committed and nulled, because the
			// structure part is added through FixedDocumentWriter.
			_commitOutlineEntries();
			_fdWriter.Commit();
			_fdWriter = null;
		}
		public IXpsFixedPageWriter AddFixedPage()
		{
			_fpWriter = _fdWriter.AddFixedPage();
			return _fpWriter;
		}
		public void CommitFixedPage()
		{
			_fpWriter.Commit();
			_fpWriter = null;
		}
		public XpsImage AddPageImage(XpsImageType imageType, byte[] imageBuffer, int length)
		{
			XpsImage xpsImage = _fpWriter.AddImage(imageType);
			// Only the first length bytes of the buffer are written; the committed image can be
			// passed to ReusePageImage on later pages.
			xpsImage.GetStream().Write(imageBuffer, 0, length);
			xpsImage.Commit();
			return xpsImage;
		}
		public XpsImage AddPageImage(XpsImageType imageType, byte[] imageBuffer)
		{
			return AddPageImage(imageType, imageBuffer, imageBuffer.Length);
		}
		public void ReusePageImage(XpsImage xpsImage)
		{
			// Adds a resource relationship to an image part already written instead of storing its
			// bytes again.
			_fpWriter.AddResource(typeof(XpsImage), xpsImage.Uri);
		}
		public XpsFont AddPageFont(bool obfuscate, bool addRestrictedRelationship, byte[] fontBuffer, int length)
		{
			XpsFont xpsFont = _fpWriter.AddFont(obfuscate, addRestrictedRelationship);
			// The first 32 bytes are written in XOR-masked form keyed on the font part's GUID name
			// and the rest unchanged, e.g. a 1000-byte font writes 32 masked bytes, then bytes 32
			// to 999.
			if (obfuscate)
			{
				byte[] obfuscated = _obfuscateFontBuffer(xpsFont, fontBuffer, length);
				xpsFont.GetStream().Write(obfuscated, 0, obfuscated.Length);
				xpsFont.GetStream().Write(fontBuffer, obfuscated.Length, length - obfuscated.Length);
			}
			else
			{
				xpsFont.GetStream().Write(fontBuffer, 0, length);
			}
			xpsFont.Commit();
			return xpsFont;
		}
		public XpsFont AddPageFont(bool obfuscate, bool addRestrictedRelationship, byte[] fontBuffer)
		{
			return AddPageFont(obfuscate, addRestrictedRelationship, fontBuffer, fontBuffer.Length);
		}
		public void ReusePageFont(XpsFont xpsFont)
		{
			_fpWriter.AddResource(typeof(XpsFont), xpsFont.Uri);
		}
		public void PageBegin(double width, double height)
		{
			XmlWriter wr = _fpWriter.XmlWriter;
			wr.WriteStartElement("FixedPage");
			wr.WriteAttributeString("Width", _numberToString(width));
			wr.WriteAttributeString("Height", _numberToString(height));
			// Default namespace for XPS page markup; the element stays open until PageEnd, so
			// everything written in between becomes its content.
			wr.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06");
			wr.WriteAttributeString("xml", "lang", null, "en-US");
		}
		public void PageEnd()
		{
			XmlWriter wr = _fpWriter.XmlWriter;
			wr.WriteEndElement();
		}
		static string _numberToString(double n)
		{
			return XpsUtil.NumberToString(n);
		}
		private byte[] _obfuscateFontBuffer(XpsFont xpsFont, byte[] fontBuffer, int fontBufferLength)
		{
			if (32 > fontBufferLength)
			{
				return null;
			}
			// Note - this code does not do any error checking
			string s = xpsFont.Uri.ToString();
			// The GUID is read from the part name between the last '/' and the last '.' of the
			// font URI.
			int i1 = s.LastIndexOf('/') + 1, i2 = s.LastIndexOf('.');
			s = s.Substring(i1, i2 - i1);
			Guid guid = new Guid(s);
			// The "N" format gives 32 hex digits without dashes, so digit pair i becomes byte i in
			// the string's order.
			string normalizedGUIDString = guid.ToString("N");
			byte[] GUIDBytes = new Byte[16];
			// Get all the numbers out of the GUID
			for (int i = 0; i < GUIDBytes.Length; i++)
			{
				GUIDBytes[i] = Convert.ToByte(normalizedGUIDString.Substring(i * 2, 2), 16);
			}
			// Finally we get the first 32 bytes of the file
			// and obfuscate them with the GUID
			byte[] finalBytes = new Byte[32];
			for (int i = 0, ii; i < 32; i++)
			{
				// We need the pattern to repeat 
				// ie, if there are 16 bytes in the GUID
				// 0 - 15 xor bytes 0 - 15
				// and bytes 16 - 31 get xored with 15 - 0
				ii = (GUIDBytes.Length - (i % GUIDBytes.Length)) - 1;
				// Traced: i = 0 uses GUID byte 15, i = 15 uses byte 0, and i = 16 wraps back to
				// byte 15, so both 16-byte halves take the GUID bytes in reverse order.
				finalBytes[i] = (byte)(fontBuffer[i] ^ GUIDBytes[ii]);
			}
			return finalBytes;
		}
		public void AddOutlineEntry(int level, string description, int pageIndex)
		{
			if (_outlineEntries == null)
			{
				_outlineEntries = new List<OutlineEntryBase>();
			}
			// Entries keep call order, with level and zero-based page index stored as given.
			_outlineEntries.Add(new OutlineEntryPage(level, description, pageIndex));
		}
		private void _commitOutlineEntries()
		{
			if (_outlineEntries == null || _outlineEntries.Count == 0)
			{
				return;
			}
			if (_xpsStructure == null)
			{
				_xpsStructure = FixedDocumentWriter.AddDocumentStructure();
			}
			XmlTextWriter xmlOut = new XmlTextWriter(_xpsStructure.GetStream(), null);
			xmlOut.WriteStartElement("DocumentStructure", "http://schemas.microsoft.com/xps/2005/06/documentstructure");
			xmlOut.WriteStartElement("DocumentStructure.Outline");
			xmlOut.WriteStartElement("DocumentOutline");
			xmlOut.WriteAttributeString("xml", "lang", null, "en-US");
			foreach (OutlineEntryBase oe in _outlineEntries)
			{
				xmlOut.WriteStartElement("OutlineEntry");
				xmlOut.WriteAttributeString("OutlineLevel", oe.Level.ToString());
				xmlOut.WriteAttributeString("Description", oe.Description);
				if (oe is OutlineEntryPage)
				{
					// The target is the sequence part's URI relative to the structure part plus a
					// one-based page fragment, so page index 0 becomes "#1".
					Uri sourceUri = _xpsStructure.RelativeUri(FixedDocumentSequenceWriter.Uri);
					string s = string.Format("{0}#{1}", sourceUri, ((OutlineEntryPage)oe).PageIndex + 1);
					xmlOut.WriteAttributeString("OutlineTarget", s);
				}
				xmlOut.WriteEndElement();
			}
			xmlOut.WriteEndElement();
			xmlOut.WriteEndElement();
			xmlOut.WriteEndElement();
			xmlOut.Flush();
			_xpsStructure.Commit();
			// Clearing both means the next fixed document starts a fresh structure part and an
			// empty outline.
			_xpsStructure = null;
			_outlineEntries = null;
		}
	}
}
