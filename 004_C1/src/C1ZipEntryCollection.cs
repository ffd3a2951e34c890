using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using C1.Util.Localization;

namespace C1.C1Zip
{

internal partial class C1ZipEntryCollection : System.Collections.ICollection
{
	// Create an instance in the parent zip object
	private C1ZipFile archive;
	internal C1ZipEntryCollection(C1ZipFile archive)
	{
		this.archive = archive;
	}

	#region ICollection Members

	bool ICollection.IsSynchronized
	{
		get { return archive.EntryList.IsSynchronized; }
	}

	object ICollection.SyncRoot
	{
		get { return archive.EntryList.SyncRoot; }
	}

	void ICollection.CopyTo(Array array, int index)
	{
		archive.EntryList.CopyTo(array, index);
	}
	#endregion

	#region IEnumerable Members

	IEnumerator IEnumerable.GetEnumerator()
	{
		return archive.EntryList.GetEnumerator();
	}
	#endregion


	// The number of entries
	public int Count
	{
		get { return archive.EntryList.Count; }
	}

	// The n-th entry
	public C1ZipEntry GetEntry(int index)
	{
		return (C1ZipEntry)archive.EntryList[index];
	}

	// Entry with name x, or null
	public C1ZipEntry this[string name]
	{
		get { return GetEntry(name); }
	}

	// Entry with name x
	public C1ZipEntry GetEntry(string name)
	{
		int l_index = IndexOfName(name);
		return (l_index >= 0) ? GetEntry(l_index) : null;
	}

	// Is entry with name x an entry inside the zip file 
	public bool ContainsName(string name)
	{
		return (IndexOfName(name) >= 0) ? true : false;
	}

	// Is parameter entry x an entry inside the zip file
	public bool Contains(C1ZipEntry entry)
	{
		return (IndexOfEntry(entry) >= 0) ? true : false;
	}

	// Return index of the entry with name x or -1
	public int IndexOfName(string name)
	{
		for (int il = 0; il < this.Count; il++)
		{
			string l_name = this.GetEntry(il).GetFileName();
			if (String.Compare(name, l_name, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				return il;
		}
		return -1;
	}

	// Return index of entry object x or -1
	public int IndexOfEntry(C1ZipEntry entry)
	{
		return archive.EntryList.IndexOf(entry);
	}

	// Add a directory of file x to the archive
	public void AddFile(string path)
	{
		AddFileWithDepth(path, 0);
	}

	// Add multiple files or directories to the archive
	public void AddFiles(string[] paths)
	{
		foreach (string l_i in paths)
		{
			AddFileWithDepth(l_i, 0);
		}
	}

	// Add a file, storing it with the given number of parent directories in its name
	public void AddFileWithDepth(string path, int depth)
	{
		string l_filename = ShortenPath(path, depth);
		AddFileAs(path, l_filename);
	}

	// Add a file name when new name != source name
	public void AddFileAs(string path, string storeName)
	{
		string l_Msg;
		if (String.Compare(path, archive.FileName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
		{
			l_Msg = C1Localizer.GetString("Can't add a zip file to itself.");
			throw new ArgumentException(l_Msg);
		}

		bool l_is_file = File.Exists(path);
		bool l_is_dir = !l_is_file && Directory.Exists(path);
		if (!l_is_file && !l_is_dir)
		{
			string l_Msg2 = C1Localizer.GetString("File not found: '{0}'.");
			l_Msg2 = string.Format(l_Msg2, path);
			throw new FileNotFoundException(l_Msg2);
		}

		archive.AddFile(path, storeName);
	}

	// Add a stream to the archive
	public void Add(Stream stream, string storeName)
	{
		archive.AddStream(stream, storeName);
	}

	// Add all files beginning with root and subdirectories to the archive
	public void AddDirectory(string path)
	{
		// Add all the subdirectories also
		this.AddDirectory(path, "*.*", true, 0);
	}

	// Add all files beginning with name and subdirectories to the archive, specify which to add with mask
	public void AddDirectory(string path, string mask)
	{
		// Add all the subdirectories also
		this.AddDirectory(path, mask, true, 0);
	}

	// Add all files beginning with name and subdirectories to the archive, specify which to add with mask
	public void AddDirectory(string path, string mask, bool recursive)
	{
		this.AddDirectory(path, mask, recursive, 0);
	}

	// Add all the files or directories beginning with x to the archive
	private void AddDirectory(string path, string mask, bool recursive, int depth)
	{
		string[] l_files = Directory.GetFiles(path, mask);
		string[] l_dirs = Directory.GetDirectories(path);

		// add only directory when directory is empty
		if (l_files.Length == 0 && l_dirs.Length == 0)
		{
			if (depth > 0)
				AddFileWithDepth(path, depth - 1);
		}

		// add all files of directory
		foreach (string l_file in l_files)
		{
			AddFileWithDepth(l_file, depth);
		}

		// add all sub directories
		if (recursive)
		{
			foreach (string l_dir in l_dirs)
			{
				this.AddDirectory(l_dir, mask, true, depth + 1);
			}
		}
	}

	// Extract the entire archive

	public void ExtractAll(string targetPath)
	{
		foreach (C1ZipEntry l_e in this)
		{
			string l_entrypath = l_e.GetFileName();
			string l_targetdirectory = System.IO.Path.Combine(targetPath, System.IO.Path.GetDirectoryName(l_entrypath));
			string l_entryname = System.IO.Path.GetFileName(l_entrypath);

			if (!IsInsideFolder(targetPath, System.IO.Path.Combine(l_targetdirectory, l_entryname)))
			{
				string l_Msg = C1Localizer.GetString("Invalid index or entry name.");
				throw new ZipException(l_Msg, l_entrypath);
			}

			if (Directory.Exists(l_targetdirectory) == false)
				Directory.CreateDirectory(l_targetdirectory);

			this.ExtractTo(l_e.GetFileName(), System.IO.Path.Combine(l_targetdirectory, l_entryname));
		}
	}

	// Check that a path resolves to a location within the given folder
	private static bool IsInsideFolder(string baseFolder, string path)
	{
		string l_base = Path.GetFullPath(baseFolder.Length == 0 ? "." : baseFolder);
		if (!l_base.EndsWith(Path.DirectorySeparatorChar.ToString()) && !l_base.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			l_base += Path.DirectorySeparatorChar;
		string l_full = Path.GetFullPath(path);
		return l_full.StartsWith(l_base, StringComparison.OrdinalIgnoreCase);
	}

	public void RemoveAt(int index)
	{
		archive.RemoveEntry(index);
	}

	public void Remove(string name)
	{
		RemoveAt(IndexOfName(name));
	}

	public void RemoveIndexes(int[] indexes)
	{
		archive.RemoveEntries(indexes);
	}

	public void RemoveNames(string[] names)
	{
		// Convert filenames into indices
		int[] l_index = new int[names.Length];
		for (int l_i = 0; l_i < names.Length; l_i++)
		{
			l_index[l_i] = IndexOfName(names[l_i]);
		}
		this.RemoveIndexes(l_index);
	}

	// Extract single file by index and save with new name
	public void ExtractTo(int index, string targetPath)
	{
		if (String.Compare(targetPath, archive.FileName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
		{
			string l_Msg = C1Localizer.GetString("Can't extract entry over parent zip file.");
			throw new ArgumentException(l_Msg, targetPath);
		}

		if (index < 0 || index >= this.Count)
		{
			string l_Msg = C1Localizer.GetString("Invalid index or entry name.");
			throw new IndexOutOfRangeException(l_Msg);
		}
		archive.ExtractEntry(index, targetPath);
	}

	// Extract single file by name and save with new name
	public void ExtractTo(string name, string targetPath)
	{
		ExtractTo(IndexOfName(name), targetPath);
	}

	// Extract a file by index
	public void Extract(int index)
	{
		string l_filename = (archive.FileName.Length == 0) ? string.Empty : Path.GetDirectoryName(archive.FileName);
		if (l_filename.Length > 0)
		{
			l_filename += Path.DirectorySeparatorChar;
		}
		l_filename += Path.GetFileName(archive.Entries.GetEntry(index).GetFileName());

		this.ExtractTo(index, l_filename);
	}

	// Extract a file by name
	public void ExtractByName(string name)
	{
		Extract(IndexOfName(name));
	}

	// Get a stream to write a new entry into
	public Stream OpenWriter(string name, bool flag)
	{
		return archive.OpenWriter(name, flag);
	}


	// Create a storename string from path
	internal static string ShortenPath(string path, int depth)
	{
		string l_retVal = Path.GetFileName(path);
		DirectoryInfo l_temp = new DirectoryInfo(path);
		for (int il = 0; il < depth; il++)
		{
			l_retVal = string.Format("{0}{1}{2}", l_temp.Parent.Name, Path.DirectorySeparatorChar, l_retVal);
			l_temp = l_temp.Parent;
		}

		return l_retVal;
	}
}
}
