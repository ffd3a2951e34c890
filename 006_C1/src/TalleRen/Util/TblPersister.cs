/*
 * Reads and writes report objects as XML elements by reflection, guided by arrays of PropDesc
 * entries that give each property's name, its element tag, any nested descriptions and whether it
 * is loaded or saved. Load walks the descriptions, selects the matching child elements of a node,
 * converts their text to the property type and sets it, recursing into existing sub-objects for
 * nested descriptions. Save mirrors this: it skips values equal to their DefaultValue and writes
 * bools, enums, colors, pictures and subreports in fixed text forms that Load reads back. When no
 * description is given, GetPropDesc builds a flat one from the object's own public read/write
 * properties. Pictures are either embedded as base64 or written to numbered files beside the
 * output, using static naming state that Save resets for each report.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Drawing.Drawing2D;

namespace   C1.TalleRen.Util
{
	///<exclude/>
	/// <summary>
	/// Persistent module used by TalleRen to load/save a report from/to a file.
	/// </summary>
	internal class TblPersister
	{
        /// <summary>
        /// Concrete TalleRen subtype that Load instantiates for each subreport property it reads,
        /// passing a fixed string to the base constructor.
        /// </summary>
        class TalleRenWrapper : TalleRen
        {
            public TalleRenWrapper()
                : base("LICENSE_KEY_PLACEHOLDER")
            {
            }
        }
        /// <summary>
        /// Shared converter used both to parse color names in Load and to format non-opaque colors
        /// in Save.
        /// </summary>
        static ColorConverter s_ColorConverter = new ColorConverter();

        #region Save/Load
        // Definitions of how to persist a property:
        //  Name -- property name
        //  Tag- a tag in the file (if null, Name is used)
        //  Props -- subproperties (delve into the nested objects)
        //  Load -- if false, property is not loaded
        //  Save -- if false, property is not saved
        internal class PropDesc
        {
            /// <summary>
            /// Name of the CLR property, looked up by reflection on the object's runtime type.
            /// </summary>
            internal string   _name;
            /// <summary>
            /// Element name in the XML; when null, _name is used as the tag for both loading and
            /// saving.
            /// </summary>
            internal string   _tag;
            /// <summary>
            /// Nested descriptions; when non-null the property is treated as a sub-object and
            /// handled recursively instead of being converted to text.
            /// </summary>
            internal PropDesc[] _props;
            /// <summary>
            /// When false, Load ignores this entry even if a matching element exists.
            /// </summary>
            internal bool     _load;
            /// <summary>
            /// When false, Save writes nothing for this entry.
            /// </summary>
            internal bool     _save;

            /// <summary>
            /// Full constructor; the shorter overloads below chain here with both flags set to
            /// true.
            /// </summary>
            internal PropDesc(string name, string tag, PropDesc[] props, bool load, bool save)
            {
                _name  = name;
                _tag   = tag;
                _props = props;
                _load  = load;
                _save  = save;
            }

            internal PropDesc(string name, string tag, PropDesc[] props) 
                : this(name, tag, props, true, true)
            {
            }

            /// <summary>
            /// Leaf description: tag equals the name, no sub-properties, loaded and saved.
            /// </summary>
            internal PropDesc(string name)
                : this(name, null, null, true, true)
            {
            }
        }

        // PUBLIC FUNCTIONS

        /// load an object via using a property description
        internal static bool Load(object o, PropDesc[] p, XmlNode x)
        {
            // Stays true only if every described property that has an element was found and set; a
            // single failure turns it false, but the loop still goes on to the remaining
            // properties.
            bool res = true;
            for (int n = 0; n < p.Length; n++)
            {
                if (p[n]._load)
                {
                    // The tag is used as a relative XPath under x; only the first matching node is
                    // read, and entries with no matching element are skipped without affecting the
                    // result.
                    string tag = p[n]._tag != null ? p[n]._tag : p[n]._name;
                    XmlNodeList l = x.SelectNodes(tag);
                    if (l.Count != 0)
                    {
                        // get property by name
                        PropertyInfo pi = o.GetType().GetProperty(p[n]._name);
                        // A tag present in the XML whose property does not exist on the object
                        // counts as a failure.
                        if (pi == null)
                        {
                            res = false;
                        }
                        else
                        {
                            // get value from XML
                            string s = null;
                            object v = null;

                            // load subobject
                            if (p[n]._props == null)
                            {
                                // read/writeable property
                                if (pi.CanRead && pi.CanWrite)
                                {
                                    // load subobject directly
                                    bool loaded = false;
                                    // InnerText of the element is the raw value; for a leaf
                                    // property it was written by Save in one of the formats below.
                                    s = l[0].InnerText;
                                    v = null;

                                    // special handling for several properties

                                    if (pi.PropertyType == typeof(bool))
                                    {
                                        // Save writes "-1" for true and "0" for false, so any
                                        // non-zero integer maps to true; text such as "True" fails
                                        // int.Parse, leaves loaded false and falls through to the
                                        // TypeConverter path below.
                                        try
                                        {
                                            v = int.Parse(s) == 0 ? false : true;
                                            loaded = true;
                                        }
                                        catch { }
                                    }
                                    // An integer is taken as an OLE color, otherwise the text is
                                    // parsed by the drawing ColorConverter; either result is then
                                    // converted to the WPF color type.
                                    if (pi.PropertyType == typeof(System.Windows.Media.Color))
                                    {
                                        try
                                        {
                                            int iClr;
                                            // if the color value is invalid, we use the default color instead of throwing an exception.
                                            if (Int32.TryParse(s, out iClr))
                                                v = C1.FenleVel.Utils.ToWpfColor(ColorTranslator.FromOle(iClr));
                                            else
                                                v = C1.FenleVel.Utils.ToWpfColor((System.Drawing.Color)s_ColorConverter.ConvertFromString(s));
                                            loaded = true;
                                        }
                                        catch { }
                                    }
                                    // Same two forms Save produces: an OLE integer for opaque
                                    // colors, a converter string otherwise; for example "255"
                                    // becomes an opaque color with R=255, G=0, B=0.
                                    if (pi.PropertyType == typeof(System.Drawing.Color))
                                    {
                                        try
                                        {
                                            int iClr;
                                            if (Int32.TryParse(s, out iClr))
                                                v = ColorTranslator.FromOle(iClr);
                                            else
                                                v = s_ColorConverter.ConvertFromString(s);
                                            loaded = true;
                                        }
                                        catch { }
                                    }
                                    // An embedded subreport has a child "Report" element and is
                                    // loaded from it; otherwise non-empty text is a report name
                                    // looked up in the same XML document, and empty text yields an
                                    // empty new subreport.
                                    if (pi.PropertyType == typeof(TalleRen)) // subreports
                                    {
                                        // detect whether the subreport is embedded.
                                        TalleRen subRpt = new TalleRenWrapper();
                                        XmlNode xmlRpt = l[0].SelectSingleNode("Report");
                                        if (xmlRpt != null)
                                            subRpt.Load(xmlRpt);
                                        else
                                        if (s.Length > 0) // subreport name
                                            subRpt.Load(x.OwnerDocument, s);
                                        v = subRpt;
                                        loaded = true;
                                    }
                                    // Generic fallback for every type not handled above, parsing
                                    // with the invariant culture.
                                    if (!loaded)
                                    {
                                        TypeConverter tc = TypeDescriptor.GetConverter(pi.PropertyType);
                                        // With no converter the property is marked failed and
                                        // SetValue is skipped by moving straight to the next
                                        // description.
                                        if (tc == null)
                                        {
                                            res = false;
                                            continue; // load next property
                                        }
                                        try
                                        {
                                            if (tc.CanConvertFrom(typeof(string)))
                                            {
                                                v = tc.ConvertFromInvariantString(s);
                                                // A converter that returns null is treated as not
                                                // loaded, so the property keeps its current value.
                                                loaded = v != null;
                                            }
                                        }
                                        catch 
                                        {
                                            // Only for float and double does a parse failure get a
                                            // second try with commas turned into dots, e.g. "25,4"
                                            // becomes "25.4".
                                            if (pi.PropertyType == typeof(float) || pi.PropertyType == typeof(double))
                                            {
                                                // The local number format is 25,4 in German Windows,
                                                // save the string in InvariantCulture (25.4) the Loading gives an exception because
                                                // '.' is not a valid character in a German number format.
                                                s = s.Replace(',', '.'); 
                                                try
                                                {
                                                    v = tc.ConvertFromInvariantString(s);
                                                    loaded = v != null;
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                    }
                                    // This is a special case when PropertyType is "object".
                                    // A picture may be persisted here, encoded in Base64. An exception here
                                    // means an invalid image format in Base64.
                                    if (!loaded && s.Length > 0)
                                    {
                                        // Only for properties typed as object: text with
                                        // encoding="base64" is decoded into an Image, any other
                                        // text is stored as the string itself.
                                        if (pi.PropertyType == typeof(object))
                                        {
                                            XmlNode xn = l[0].Attributes["encoding"];
                                            if (xn != null && xn.Value == "base64" && s != null && s.Length > 0)
                                            {
                                                try
                                                {
                                                    // If the base64 or image decoding throws, v stays
                                                    // null and, since loaded is still set below, the
                                                    // property is assigned null.
                                                    v = null;
                                                    byte[] ba = Convert.FromBase64String(s);
                                                    MemoryStream strm = new MemoryStream(ba);
                                                    v = Image.FromStream(strm);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            else
                                                v = s;
                                            loaded = true;
                                        }
                                    }
                                    if (loaded)
                                    {
                                        try
                                        {
                                            // A setter that throws marks both this property and
                                            // the overall result as failed.
                                            pi.SetValue(o, v, null);
                                        }
                                        catch
                                        {
                                            // If the property value is invalid in the template, we record the failure.
                                            loaded = res = false;
                                        }
                                    }
                                    if (!loaded)
                                    {
                                        res = false;
                                    }
                                }
                            }
                            else
                            {
                                // get subobject
                                v = pi.GetValue(o, null);

                                // recursive load
                                if (v != null && !Load(v, p[n]._props, l[0]))
                                    res = false;
                            }
                        }
                    }
                }
            }
            // True only if no described property present in the XML failed to load.
            return res;
        }
        
        /// load an object with automatic description look-up
        internal static bool Load(Object o, XmlNode x)
        {
            // Uses the flat, automatically built description, so nested objects are not recursed
            // into.
            return Load(o, GetPropDesc(o), x);
        }

        /// save an object via using a property description
        internal static bool Save(Object o, PropDesc[] p, XmlTextWriter writer, bool embedPics, bool embedSubs)
        {
            // For a branch, this is replaced by the result of the recursive Save for that branch.
            bool res = true;

            TalleRen rpt = o as TalleRen;
            if (rpt != null)
            {
                // Starting a report restarts picture file numbering under the report name; see
                // BuildFileName.
                _picPrefix = rpt.ReportName;
                _picCounter = 0;
            }

            // enumerate and save properties
            for (int n = 0; n < p.Length; n++)
            {
                if (p[n]._save)
                {
                    // get property by name
                    PropertyInfo pi = o.GetType().GetProperty(p[n]._name);
                    // Write-only or unknown properties are silently skipped and do not change the
                    // result.
                    if (pi != null && pi.CanRead)
                    {
                        string persistName = p[n]._tag != null ? p[n]._tag : p[n]._name;

                        // get/save subobject
                        object v = pi.GetValue(o, null);
                        if (v != null)
                        {
                            // Null properties write nothing, so Load will leave them at whatever
                            // value the object already holds.
                            object dv = null;
                            object[] attrs = pi.GetCustomAttributes(typeof(DefaultValueAttribute), false);
                            if (attrs.Length > 0)
                            {
                                DefaultValueAttribute attr = (DefaultValueAttribute)attrs[0];
                                dv = attr.Value;
                            }
                            // Values equal to the declared DefaultValue are omitted; Load then
                            // finds no element and leaves the property unchanged.
                            if (v.Equals(dv))
                                continue;
                            // An empty string with no declared default is also omitted.
                            if (v.Equals(String.Empty) && dv == null)
                                continue;

                            // property is a bool, return "-1" for true, and "0" for false
                            if (v is bool)
                            {
                                // Bools are written as "-1" or "0", which Load's int.Parse check
                                // maps back to true or false.
                                writer.WriteElementString(persistName, (bool)v ? "-1" : "0");
                            }
                            else
                            {
                                // Enums are written as their integer value, e.g. a member equal to
                                // 2 becomes "2", and read back by the enum's TypeConverter.
                                if (pi.PropertyType.IsEnum)
                                    writer.WriteElementString(persistName, ((int)v).ToString(CultureInfo.InvariantCulture));
                                else if (v is Color)
                                {
                                    // if the color value equals the default, don't save
                                    Color clr = (Color)v;
                                    // A default given as a color name is compared channel by
                                    // channel, so an equal color under a different name is still
                                    // omitted.
                                    if (dv is string)
                                    {
                                        Color cDef = Color.FromName(dv as string);
                                        if (clr.R == cDef.R && clr.G == cDef.G && clr.B == cDef.B && clr.A == cDef.A)
                                            continue;
                                    }
                                    // Opaque colors are written as an OLE integer; any alpha below
                                    // 255 falls back to the converter string so transparency is
                                    // kept.
                                    if (clr.A == 255)
                                        writer.WriteElementString(persistName, ColorTranslator.ToOle(clr).ToString(CultureInfo.InvariantCulture));
                                    else
                                        writer.WriteElementString(persistName, s_ColorConverter.ConvertToString(v));
                                }
                                else if (v is Image)
                                    SaveImage(writer, persistName, (Image)v, embedPics);
                                else if (v is PictureHolder)
                                {
                                    // Precedence is field name, then URL, then image; a holder
                                    // with none of these writes no element.
                                    PictureHolder ph = (PictureHolder)v;
                                    if (ph.FieldName != null)
                                        writer.WriteElementString(persistName, ph.FieldName);
                                    else
                                    if (ph.Url != null)
                                        writer.WriteElementString(persistName, ph.Url);
                                    else
                                    if (ph.Image != null)
                                        SaveImage(writer, persistName, ph.Image, embedPics);
                                }
                                else if (v is TalleRen)
                                {
                                    // Embedded subreports are nested inside the element; otherwise
                                    // only the report name is written, which Load resolves against
                                    // the same document.
                                    TalleRen rptSub = (TalleRen)v;

                                    // save the subreport as XML if embedded.
                                    if (embedSubs)
                                    {
                                        writer.WriteStartElement(persistName);
                                        rptSub.Save(writer, true);
                                        writer.WriteEndElement();
                                    }
                                    else
                                        writer.WriteElementString(persistName, rptSub.ReportName);
                                }
                                else
                                    // leaf property
                                    if (p[n]._props == null)
                                {
                                    // The converter is taken from the runtime type of the value,
                                    // not the declared property type.
                                    TypeConverter tc = TypeDescriptor.GetConverter(v.GetType());
                                    writer.WriteElementString(persistName, tc.ConvertToInvariantString(v));
                                }
                                else // branch of properties
                                {
                                    // When the FontHolder has custom name, the HasCustomFont is True
                                    // and we need save its properities.
                                    // When the FontHolder hasn't custom name, the HasCustomFont is false
                                    // and we don't need save its properties. To save the disk place, only
                                    // save font name.
                                    if (o is Field && v is FontHolder)
                                    {
                                        // For a Field's FontHolder without a custom font, no
                                        // element is written at all.
                                        Field fld = (Field)o;
                                        if (!fld.HasCustomFont)
                                            continue;
                                    }

                                    // Branches become a container element whose children are the
                                    // sub-object's described properties.
                                    writer.WriteStartElement(persistName);
                                    res = Save(v, p[n]._props, writer, embedPics, embedSubs);
                                    writer.WriteEndElement();
                                }
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// save an object with automatic description look-up
        internal static bool Save(Object o, XmlTextWriter writer, bool embedPics, bool embedSubs)
        {
            // Saves only the properties GetPropDesc selects, each as a leaf.
            return Save(o, GetPropDesc(o), writer, embedPics, embedSubs);
        }

        // not thread safe, single object saving at a time

        // Generate the descriptions of only the properties that we need for an object.
        // To see if a property serves for our need, check the following order:
        // (1)DesignerSerializationVisibility; (2)check setter; (3)check getter;
        // (4)check whether IsSerializable.
        static PropDesc[] GetPropDesc(Object o)
        {
            // Collects property names first, then wraps each in a default PropDesc.
            ArrayList arr = new ArrayList();
            // DeclaredOnly limits the result to properties declared on the object's own type, not
            // inherited ones.
            BindingFlags flags = BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.Instance;
            foreach(PropertyInfo pi in o.GetType().GetProperties(flags))
            {
                // Read/write properties of a serializable type are kept unless marked
                // DesignerSerializationVisibility.Hidden.
                if (pi.CanRead && pi.CanWrite && pi.PropertyType.IsSerializable)
                {
                    object[] attrs = pi.GetCustomAttributes(typeof(DesignerSerializationVisibilityAttribute), false);
                    if (attrs.Length > 0)
                    {
                        DesignerSerializationVisibilityAttribute desvisattr
                            = attrs[0] as DesignerSerializationVisibilityAttribute;
                        if (desvisattr.Visibility == DesignerSerializationVisibility.Hidden)
                        {
                            continue;
                        }
                    }                        
                    arr.Add(pi.Name);
                }
            }
            // Each resulting entry has no tag and no sub-properties, so the element name equals
            // the property name and every value is handled as a leaf.
            PropDesc[] res = new PropDesc[arr.Count];
            for (int n = 0; n < res.Length; n++)
            {
                res[n] = new PropDesc((String)arr[n], null, null);
            }
            return res;
        }

        // Copy "important" propreties from one object to another.
        internal static void Copy(Object dst, Object src, PropDesc[] p)
        {
            // The PropertyInfo is looked up on dst's type and also used to read src, so src must
            // be of a type that has that property.
            foreach (PropDesc pd in p)
            {
                PropertyInfo pi = dst.GetType().GetProperty(pd._name);
                if (pi != null)
                {
                    // Branch entries copy into the existing sub-objects in place and are skipped
                    // if either side's sub-object is null.
                    if (pd._props != null)
                    {
                        Object obj_src = pi.GetValue(src, null);
                        Object obj_dst = pi.GetValue(dst, null);
                        if (obj_src != null && obj_dst != null)
                            Copy(obj_dst, obj_src, pd._props);
                    }
                    else if (pi.CanRead && pi.CanWrite)
                    {
                        // Leaf entries are assigned from src to dst; properties that are not both
                        // readable and writable are skipped.
                        Object val = pi.GetValue(src, null);
                        pi.SetValue(dst, val, null);
                    }
                }
            }
        }

        #endregion

        #region saveImage helpers
        /// <summary>
        /// Static naming state for picture files, shared across all calls; Save resets it whenever
        /// the object being saved is a TalleRen.
        /// </summary>
        static int _picCounter;
        static string _picPrefix;

        /// <summary>
        /// Writes img under the element name either embedded as base64 or as a separate file whose
        /// name goes into the element; a null image writes nothing.
        /// </summary>
        static void SaveImage(XmlTextWriter writer, string name, Image img, bool embed)
        {
            if (img == null)
                return;

            if (embed)
            {
                MemoryStream ms = null;
                try
                {
                    ms = new MemoryStream();

                    // save Metafile (.wmf and .emf files)
                    if (img is System.Drawing.Imaging.Metafile)
                    {
                        // Metafiles are re-recorded as an EMF into the memory stream, using a
                        // screen device context as the reference device.
                        System.Drawing.Imaging.Metafile mf = img as System.Drawing.Imaging.Metafile;
                        using (Graphics g = Graphics.FromHwnd(System.IntPtr.Zero))
                        {
                            // The device context is released in the finally block so it is freed
                            // even if recording throws.
                            IntPtr hdc = g.GetHdc();
                            try
                            {
                                using (Metafile metafile = new Metafile(ms, hdc, System.Drawing.Imaging.EmfType.EmfOnly))
                                using (Graphics gr = Graphics.FromImage(metafile))
                                {
                                    // The whole image is drawn at its own pixel size into the new
                                    // metafile.
                                    Rectangle rect = new Rectangle(0, 0, (int)img.Width, (int)img.Height);
                                    gr.DrawImage(mf, rect);
                                }
                            }
                            finally
                            {
                                g.ReleaseHdc(hdc);
                            }
                        }
                    }
                    else
                    {
                        // JPEG and GIF keep their format; every other raster format is stored as
                        // PNG.
                        if (img.RawFormat.Equals(ImageFormat.Jpeg))
                            img.Save(ms, ImageFormat.Jpeg);
                        else if (img.RawFormat.Equals(ImageFormat.Gif))
                            img.Save(ms, ImageFormat.Gif);
                        else
                            img.Save(ms, ImageFormat.Png);
                    }

                    // The encoding attribute is what Load checks before decoding the text as an
                    // image.
                    writer.WriteStartElement(name);
                    writer.WriteAttributeString("encoding", "base64");
                    // GetBuffer can be larger than the written data, so only ms.Length bytes are
                    // encoded.
                    writer.WriteBase64(ms.GetBuffer(), 0, (int)ms.Length);
                    writer.WriteEndElement();
                }
                catch (Exception)
                {
                    // problem converting to string
                }
                // Closed whether or not the encoding succeeded; exceptions above are swallowed and
                // leave no element.
                if (ms != null)
                    ms.Close();
            }
            else
            {
                // Returns null when the writer is not backed by a file, in which case the picture
                // is dropped without writing an element.
                string fileName = BuildFileName(writer, img);
                if (fileName == null)
                    return;
                // The image file is written beside the XML file, and the element stores just its
                // file name.
                img.Save(fileName);

                writer.WriteElementString(name, System.IO.Path.GetFileName(fileName));
            }
        }

        /// <summary>
        /// Builds a path from the output file's directory, the report name prefix, an increasing
        /// counter and an extension chosen from the image format.
        /// </summary>
        static string BuildFileName(XmlTextWriter writer, Image img)
        {
            System.IO.FileStream fs = writer.BaseStream as System.IO.FileStream;
            if (fs == null)
                return null;

            // Directory of the file the writer is writing to, with a trailing backslash added if
            // missing.
            string path = System.IO.Path.GetDirectoryName(fs.Name);
            if (!path.EndsWith("\\"))
                path += "\\";

            string ext = PictureHolder.GetExtension(img);

            // Reports without a name use "Unnamed" as the prefix.
            if (_picPrefix == null || _picPrefix.Length == 0)
                _picPrefix = "Unnamed";

            // The counter is pre-incremented, so for a report named "Sales" the first PNG picture
            // becomes SalesPic1.png and the next SalesPic2.png in that directory.
            string file = string.Format(CultureInfo.CurrentCulture, "{0}{1}Pic{2}.{3}", path, _picPrefix, ++_picCounter, ext);
            return file;
        }

        #endregion
    }
}
