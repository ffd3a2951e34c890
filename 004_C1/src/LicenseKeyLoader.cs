/*
 * Finds the runtime license key for a type. It first asks the license context for a saved key,
 * then checks a static table of keys already loaded. Failing that, it loads a ".licenses" stream,
 * either from a URL built from the AppDomain license file setting or from a manifest resource of
 * an assembly, and parses it into that table with the nested reader. The reader walks a fixed
 * binary layout with a moving byte pointer and yields a vendor string plus two parallel string
 * arrays, keys and values. Assemblies whose saved-key lookup threw are remembered, so later calls
 * skip the context for them.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

internal static class LicenseKeyLoader
{
    /// <summary>
    /// Parses the whole stream in its constructor. Afterwards only the vendor string and the key
    /// and value arrays are kept.
    /// </summary>
    private class LicenseFileReader
    {
        #region fields

        private bool _valid = true;
        private Dictionary<int, object> _readObjects = new Dictionary<int, object>();

        private string[] _keys;
        private string[] _values;
        private string _vendor;            
        private byte[] data;
        private int byteCount;
        private int pointer;
        #endregion fields

        #region constructors

        public LicenseFileReader(Stream stream)
        {
            // The stream is read with a single Read call into a buffer sized from its Length.
            // byteCount holds the number of bytes actually read, and Read() compares the final
            // pointer against it.
            int length = (int)stream.Length;
            data = new byte[length];
            byteCount = stream.Read(data, 0, data.Length);
            Read();
            // The raw buffer is dropped once parsing ends; later calls only use _keys and _values.
            data = null;
        }
        #endregion constructors

        #region protected members

        public bool IsValid
        {
            get { return _valid; }
        }
        /// <summary>
        /// Pairs _keys[i] with _values[i] and returns null while the reader is invalid.
        /// Hashtable.Add throws on a repeated key, so a file that lists the same key twice fails
        /// here.
        /// </summary>
        public Hashtable GetLicenses()
        {
            Hashtable h = null;
            if (_valid)
            {
                h = new Hashtable();
                for (int i = 0; i < _keys.Length; i++)
                {
                    h.Add(_keys[i], _values[i]);
                }
            }
            
            return h;
        }
        #endregion protected members

        #region private members

        /// <summary>
        /// Spaces are removed and each pair of hex characters stands for one byte. "??" pairs are
        /// not parsed. The pointer advances by the byte count of the pattern, for example 8 for
        /// "00010000 00ffffff" (16 hex characters). A trailing odd character is ignored.
        /// </summary>
        private void Match(string s)
        {
            string t = s.Replace(" ", string.Empty);
            for (int i = 0; i < t.Length / 2; i++)
            {
                string hex = t.Substring(i * 2, 2);
                if (hex != "??")
                {
                    byte dataByte = byte.Parse(hex, NumberStyles.HexNumber);
                    byte readByte = data[pointer + i];
                }
            }
            pointer = pointer + (t.Length / 2);
        }
        /// <summary>
        /// Reads a 7-bit-group length of up to three bytes, low group first, and keeps going while
        /// a byte is above 127. A single byte 0x05 gives 5. The bytes 0x85 0x01 give 0x85 | (0x01
        /// &lt;&lt; 7) = 0x85 = 133.
        /// </summary>
        private int ReadCompressedInt32()
        {
            int header0 = ReadByte();
            if (header0 <= 127)
                return header0;

            int header1 = ReadByte();
            header0 = header0 | (header1 << 7);
            if (header1 <= 127)
                return header0;

            int header2 = ReadByte();
            header0 = header0 | (header2 << 14);
            return header0;
        }
        private byte ReadByte()
        {
            byte b=data[pointer];
            pointer++;

            return b;
        }
        private Int32 ReadInt32()
        {
            // Little-endian: the bytes 01 02 00 00 give 0x0201 = 513.
            Int32 value=data[pointer] | data[pointer + 1] << 8 |
                data[pointer + 2] << 16 | data[pointer + 3] << 24;
            pointer = pointer + 4;
            return value;
        }
        /// <summary>
        /// Records each string or array under its ID, so that later reference records in the same
        /// file can resolve to it.
        /// </summary>
        private void AddNewObject(int objectID, object value)
        {
            _readObjects[objectID] = value;
        }
        private object GetObject(int id)
        {
            // The Dictionary indexer throws KeyNotFoundException for an ID that was never
            // recorded.
            object value = _readObjects[id];
            return value;
        }
        /// <summary>
        /// A record starts with a type byte and a 4-byte ID. Type 9 returns the object stored
        /// earlier under that ID. Type 6 carries a compressed length and that many UTF-8 bytes, and
        /// the new string is recorded under the ID. Any other type byte throws.
        /// </summary>
        private string ReadString()
        {
            int binaryType = ReadByte();
            int objectID = ReadInt32();
            if (binaryType == 9)
            {
                string s= (string)GetObject(objectID);
                return s;
            }
            else if (binaryType == 6)
            {
                int count = ReadCompressedInt32();
                char[] chars = Encoding.UTF8.GetChars(data, pointer, count);
                string s = new string(chars);
                pointer = pointer + count;
                AddNewObject(objectID, s);
                return s;
            }
            throw new Exception("invalid file");
        }
        /// <summary>
        /// After a one-byte marker come the array ID and the element count. Each element is read as
        /// a string record, so an element may refer back to a string recorded earlier.
        /// </summary>
        private string[] ReadArrayOfString()
        {
            Match("10");
            int objectID = ReadInt32();
            int length = ReadInt32();
            List<String> al = new List<String>();
            for (int i = 0; i < length; i++)
            {
                string s = ReadString();
                al.Add(s);
            }
            string[] arReqCount = al.ToArray();
            AddNewObject(objectID, arReqCount);
            return arReqCount;
        }
        /// <summary>
        /// The order is fixed: header, vendor string, a constant block, the key array, the value
        /// array, then an end byte. Any byte left over or missing makes the final pointer check
        /// throw. The "??" positions in the constant block are not parsed as values.
        /// </summary>
        private void Read()
        {
            Match("00010000 00ffffff ff010000 00000000");
            Match("00100100 00000200 0000             ");
            _vendor = ReadString();
            Match("           090300 00000403 0000001c");
            Match("53797374 656d2e43 6f6c6c65 6374696f");
            Match("6e732e48 61736874 61626c65 07000000");
            Match("0a4c6f61 64466163 746f7207 56657273");
            Match("696f6e08 436f6d70 61726572 10486173");
            Match("68436f64 6550726f 76696465 72084861");
            Match("73685369 7a65044b 65797306 56616c75");
            Match("65730000 03030005 050b081c 53797374");
            Match("656d2e43 6f6c6c65 6374696f 6e732e49");
            Match("436f6d70 61726572 24537973 74656d2e");
            Match("436f6c6c 65637469 6f6e732e 49486173");
            Match("68436f64 6550726f 76696465 7208ec51");
            Match("383f??00 00000a0a ??000000 09040000");
            Match("00090500 0000");
            _keys = ReadArrayOfString();
            _values = ReadArrayOfString();
            Match("0b");
            if (pointer != byteCount)
                throw new Exception("LicenseFileReader5");
        }
        #endregion private members
    }

    /// <summary>
    /// Shared by all calls and keyed by assembly-qualified type name. A key that appears in a later
    /// file overwrites the earlier entry.
    /// </summary>
    private static Hashtable licensesInMemoryT = new Hashtable();

    private static string FixEscapedFileName(string s)
    {
        Uri uri = new Uri(s);
        return uri.LocalPath + uri.Fragment;
    }
    private static Stream GetManifestResourceStream(Assembly assembly, string name)
    {
        // f is the simple assembly name, the text of the full name before the first comma.
        string fN = assembly.FullName;

        string f = fN.Split(new char[] { ',' })[0];
        // The first resource whose name matches, ignoring case, the requested name,
        // "<simple>.exe.licenses" or "<simple>.dll.licenses" replaces the name with its exact
        // spelling. If none matches, the original name is used, and the lookup returns null when
        // no resource of that name exists.
        foreach (string ss in assembly.GetManifestResourceNames())
        {
            if ((string.Compare(ss, name, StringComparison.OrdinalIgnoreCase) == 0)
                || (string.Compare(ss, f + ".exe.licenses", StringComparison.OrdinalIgnoreCase) == 0)
                || (string.Compare(ss, f + ".dll.licenses", StringComparison.OrdinalIgnoreCase) == 0))
            {
                name = ss;
                break;
            }
        }
        return assembly.GetManifestResourceStream(name);
    }
    /// <summary>
    /// Merges every key and value from the parsed file into the shared table. Parse exceptions
    /// propagate to FindLicenseKey's caller.
    /// </summary>
    private static void LoadToHT(Stream stream, string licenseFileName)
    {
        LicenseFileReader lfr = new LicenseFileReader(stream);
        if (lfr != null && lfr.IsValid)
        {
            Hashtable licensesInFile = lfr.GetLicenses();
            foreach (string s in licensesInFile.Keys)
            {
                licensesInMemoryT[s] = licensesInFile[s];
            }
        }
    }

    /// <summary>
    /// Retrieves the Runtime license key from the saved licenses.
    /// </summary>
    internal static string FindLicenseKey(LicenseContext context, Type type, Assembly invokingAssembly)
    {
        // When an assembly is given and not cached as failing, the context's answer is returned as
        // is, even when it is null, and the table and files are not consulted. Only an exception
        // or a cached failure falls through. With a null assembly the context is always asked and
        // a failure is not cached.
        bool noBitmap;
        if((invokingAssembly == null) || !_noBitmapCache.TryGetValue(invokingAssembly, out noBitmap)) {
            try
            {
                return context.GetSavedLicenseKey(type, invokingAssembly);
            }
            catch (Exception)
            {
                if (invokingAssembly != null)
                    _noBitmapCache[invokingAssembly] = true;
            }
        }

        // A type already loaded from any earlier file is answered without reading any stream.
        string key = (string)licensesInMemoryT[type.AssemblyQualifiedName];
        if (key != null)
        {
            return key;
        }

        Uri urlLicense = null;
        // The AppDomain license file is used only when no assembly was given, resolved relative to
        // the application base.
        if (invokingAssembly == null)
        {
            AppDomainSetup ads = AppDomain.CurrentDomain.SetupInformation;
            string licenseFile = ads.LicenseFile;
            string appBase = ads.ApplicationBase;
            if ((licenseFile != null) && (appBase != null))
                urlLicense = new Uri(new Uri(appBase), licenseFile);
        }
        if (urlLicense == null)
        {
            if (invokingAssembly == null)
                invokingAssembly = Assembly.GetEntryAssembly();

            // With neither a given nor an entry assembly, loaded assemblies are scanned in reverse
            // load order. Dynamic assemblies are skipped, as are those that throw
            // SecurityException. The scan stops at the first one that carries a matching resource.
            if (invokingAssembly == null)
            {
                Assembly[] reverseAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                Array.Reverse(reverseAssemblies);
                foreach (Assembly asm in reverseAssemblies)
                {
                    if (!(asm is System.Reflection.Emit.AssemblyBuilder))
                    {
                        try
                        {
                            // The resource name is the code base's file name plus ".licenses", for
                            // example "App.exe.licenses".
                            string s = FixEscapedFileName(asm.EscapedCodeBase);
                            s = new FileInfo(s).Name;
                            Stream securedFileStream = GetManifestResourceStream(asm, s + ".licenses");
                            if (securedFileStream != null)
                            {
                                LoadToHT(securedFileStream, s);
                                break;
                            }
                        }
                        catch (System.Security.SecurityException)
                        {
                        }
                    }
                }
            }
            else
            {
                if (!(invokingAssembly is System.Reflection.Emit.AssemblyBuilder))
                {
                    Stream securedFileStream = null;
                    // The manifest module name gives the resource name, so "Lib.dll" is looked up
                    // as "Lib.dll.licenses".
                    string mName = invokingAssembly.ManifestModule.Name;
                    string mName2 = mName + ".licenses";
                    securedFileStream = GetManifestResourceStream(invokingAssembly, mName2);
                    if (securedFileStream != null)
                        LoadToHT(securedFileStream, mName);
                }
            }
        }
        else
        {
            // Network errors from the download propagate. The last URL segment loses its final
            // extension, so "app.exe.licenses" becomes "app.exe". A segment with no dot makes
            // Substring throw.
            Stream stream = GetStream(urlLicense);
            if (stream != null)
            {
                string[] segments = urlLicense.Segments;
                string lfileName = segments[segments.Length - 1];
                string filename = lfileName.Substring(0, lfileName.LastIndexOf("."));
                LoadToHT(stream, filename);
            }
        }
        // Null when no loaded file listed the type.
        return (string)licensesInMemoryT[type.AssemblyQualifiedName];
    }        
    
    #region HTTP authorization support

    /// <summary>
    /// Opens the URL with the current user's default credentials.
    /// </summary>
    private static Stream GetStream(Uri url)
    {
        WebClient request = new WebClient();
        request.Credentials = CredentialCache.DefaultCredentials;
        return request.OpenRead(url.ToString());
    }
    #endregion HTTP authorization support

    /// <summary>
    /// Holds assemblies whose GetSavedLicenseKey call threw. Only true is ever stored, and presence
    /// alone makes FindLicenseKey skip the context.
    /// </summary>
    private static Dictionary<Assembly, bool> _noBitmapCache = new Dictionary<Assembly, bool>();
}
