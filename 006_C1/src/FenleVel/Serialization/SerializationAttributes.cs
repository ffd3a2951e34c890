/*
 * Declares attribute classes that attach serialization settings to properties, fields and classes,
 * plus a version pair type with its string converter. Each attribute stores its constructor
 * arguments in private fields and exposes them through read-only getters. Several attributes carry
 * no data and mark a member by their presence alone. AllowMultiple = false limits each attribute
 * to one instance per target. C1FormatVersion joins two System.Version values with a space in
 * ToString, and Parse splits that form back, so the two methods round-trip through the nested
 * TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;
using System.Windows.Threading;
using System.Windows;


namespace C1.FenleVel.Serialization
{
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class C1TypeSerializationAttribute : Attribute
	{
		/// <summary>
		/// Fixed at construction; no setter exists, so the value cannot change afterwards.
		/// </summary>
		C1TypeSerializationEnum _type;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1TypeSerializationAttribute(C1TypeSerializationEnum type)
		{
			_type = type;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string ToString()
		{
			// Enum.ToString gives the member name, or the numeric value when the stored value
			// matches no defined member.
			return _type.ToString();
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1TypeSerializationEnum Type { get { return _type; } }
	}
	
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class C1CollectionSerializationAttribute : Attribute
	{
		/// <summary>
		/// The pair is always supplied together by the only constructor, so neither has a default
		/// of its own.
		/// </summary>
		bool _itemsAreReferences;
		bool _itemsAreReferencesDest;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1CollectionSerializationAttribute(bool itemsAreReferences, bool itemsAreReferencesDest)
		{
			_itemsAreReferences = itemsAreReferences;
			_itemsAreReferencesDest = itemsAreReferencesDest;
		}
		
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ItemsAreReferences { get { return _itemsAreReferences; } }
		
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ItemsAreReferencesDest { get { return _itemsAreReferencesDest; } }
	}

	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class C1ParentReferenceAttribute : Attribute
	{
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1ParentReferenceAttribute() {}
	}
	
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class C1ClassSerializationAttribute : Attribute
	{
		/// <summary>
		/// With the one-argument constructor, _ignoreTypeConverter is never assigned and stays
		/// false.
		/// </summary>
		bool _defaultSerializationOff;
		bool _ignoreTypeConverter;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1ClassSerializationAttribute(bool defaultSerializationOff)
		{
			// The one-argument form sets only this flag.
			_defaultSerializationOff = defaultSerializationOff;
		}
		
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1ClassSerializationAttribute(bool defaultSerializationOff, bool ignoreTypeConverter)
		{
			_defaultSerializationOff = defaultSerializationOff;
			_ignoreTypeConverter = ignoreTypeConverter;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DefaultSerializationOff { get { return _defaultSerializationOff; } }
		
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IgnoreTypeConverter { get { return _ignoreTypeConverter; } }
	}

	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class C1ReferenceAttribute : Attribute
	{
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1ReferenceAttribute() {}
	}

	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class C1ReferenceDestAttribute : Attribute
	{
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1ReferenceDestAttribute() {}
	}
	
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class C1CheckSerializableAttribute : Attribute
	{
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1CheckSerializableAttribute() {}
	}

	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class C1IgnoreDeserializeErrorAttribute : Attribute
	{
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1IgnoreDeserializeErrorAttribute() {}
	}

	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class C1C1dOnlySerializableAttribute : Attribute
	{
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1C1dOnlySerializableAttribute() {}
	}
	
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class C1OpenXmlOnlySerializableAttribute : Attribute
	{
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1OpenXmlOnlySerializableAttribute() {}
	}

	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class C1OpenXmlSerializationAttribute : Attribute
	{
		/// <summary>
		/// The constructors fill disjoint subsets of these fields. The parameterless one leaves all
		/// three at null, false and null. The partName form leaves the auto fields unset, and the
		/// two-argument form leaves _partName null.
		/// </summary>
		string _partName;
		bool _autoPartName;
		string _autoPartNamePath;

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1OpenXmlSerializationAttribute() {}
		
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1OpenXmlSerializationAttribute(string partName) 
		{ 
			_partName = partName;
		}
		
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1OpenXmlSerializationAttribute(bool autoPartName, string autoPartNamePath) 
		{ 
			// _partName stays null in this form, so PartName reads null whenever AutoPartName is
			// used.
			_autoPartName = autoPartName;
			_autoPartNamePath = autoPartNamePath;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string PartName { get { return _partName; } }
		
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool AutoPartName { get { return _autoPartName; } }
		
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string AutoPartNamePath { get { return _autoPartNamePath; } }

	}

	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[TypeConverter(typeof(C1FormatVersion.TypeConverter))]
	public class C1FormatVersion
	{
		/// <summary>
		/// The first element is the format version and the second is the minimum assembly version,
		/// matching the constructor's argument order.
		/// </summary>
		Version _formatVersion, _assemblyVersion;
		
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1FormatVersion(string formatVersion, string minAssemblyVersion) 
		{
			// System.Version needs two to four dot-separated numeric parts. "2.0" parses, but "2"
			// or "abc" throws, so a bad string fails here before any field is set.
			_formatVersion = new Version(formatVersion);
			_assemblyVersion = new Version(minAssemblyVersion);
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string ToString() { return String.Format("{0} {1}", _formatVersion.ToString(), _assemblyVersion.ToString()); }

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Version FormatVersion { get { return _formatVersion; } set { _formatVersion = value; } }
		
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Version AssemblyVersion { get { return _assemblyVersion; } set { _assemblyVersion = value; } }

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static C1FormatVersion Parse(string s, bool throwException)
		{
			// The string is split on single spaces only. "2.0 1.5" gives two parts. "2.0  1.5",
			// with two spaces, gives three parts, one of them empty, so it is rejected by the
			// count check below.
			string[] vs = s.Split(' ');
			if (vs.Length == 2)
			{
				// Any exception from the Version parsing inside the constructor is swallowed here,
				// so a malformed part falls through to the same failure path as a wrong part
				// count.
				try 
				{
					return new C1FormatVersion(vs[0], vs[1]);
				}
				catch {}
			}

			// On failure the caller chooses between an exception carrying the offending string and
			// the type name, or a null return that it must check.
			if (throwException)
				throw new Exception(String.Format(Strings.InvalidString, s, typeof(C1FormatVersion).Name));
			return null;
		}

		#region C1FormatVersion.TypeConverter class

		/// <summary>
		/// This is the converter named in the TypeConverter attribute on C1FormatVersion. Both
		/// overrides delegate to ToString and Parse, keeping the string form in one place.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public class TypeConverter : TypeConverterBase
		{
			/// <summary>
			/// Passing true makes an unparsable string raise an exception instead of yielding null.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			protected override object ObjFromString(string str) { return C1FormatVersion.Parse(str, true); }

			/// <summary>
			/// The cast requires o to be a C1FormatVersion; any other type throws
			/// InvalidCastException.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			protected override string StringFromObj(object o) { return ((C1FormatVersion)o).ToString(); }
		}
		
		#endregion
	}

}
