/*
 * Holds a print document's script language and the lists of referenced assemblies and imported
 * namespaces used for scripts, starting from built-in defaults. The ShouldSerialize and Reset
 * methods compare against or restore those defaults. Changing the language through Language or
 * SetLanguage makes the owning document rebuild its script engine. The nested Serializer writes
 * designer code for these options and puts Clear calls in front for any list that differs from its
 * defaults.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using Serialization = C1.FenleVel.Serialization;
using System.CodeDom;

namespace C1.FenleVel.Scripting
{
	#region ScriptingOptions

	/// <summary>
	/// Specifies scripting options.
	/// </summary>
	[Serialization.C1ClassSerialization(true)]
	[DesignerSerializer(typeof(Serializer), typeof(CodeDomSerializer))]
	public class ScriptingOptions
	{
		#region Constants

		private static readonly string[] c_DefNamespaces = new string[]
		{
			"System.Windows.Media",
			"System",
			"System.Collections",
			"System.Collections.Generic",
			"System.Text",
			"Microsoft.VisualBasic",
			"System.Drawing"
		};

		private static readonly string[] c_DefExternalAssemblies = new string[]
		{
			"PresentationCore.dll",	// WPF
			"System.dll",
			"system.drawing.dll"
		};
		#endregion

		#region Protected members

		protected internal bool ShouldSerializeExternalAssemblies()
		{
			// The list differs from the default if its count differs or any entry at the same
			// position differs; order matters, so the same names in another order still count as
			// changed.
			if (_externalAssemblies.Count != c_DefExternalAssemblies.Length)
				return true;
			for (int i = 0; i < c_DefExternalAssemblies.Length; i++)
				if (_externalAssemblies[i] != c_DefExternalAssemblies[i])
					return true;
			return false;
		}

		protected internal bool ShouldSerializeNamespaces()
		{
			if (_namespaces.Count != c_DefNamespaces.Length)
				return true;
			for (int i = 0; i < c_DefNamespaces.Length; i++)
				if (_namespaces[i] != c_DefNamespaces[i])
					return true;
			return false;
		}

		protected internal bool ShouldSerialize()
		{
			// True when any of the three settings departs from its default; with all defaults in
			// place there is nothing to serialize.
			return ShouldSerializeExternalAssemblies() ||
				ShouldSerializeNamespaces() ||
				(_language != ScriptingOptions.c_DefLanguage);
		}

		protected internal void ResetExternalAssemblies()
		{
			_externalAssemblies.Clear();
			_externalAssemblies.AddRange(c_DefExternalAssemblies);
		}

		protected internal void ResetNamespaces()
		{
			_namespaces.Clear();
			_namespaces.AddRange(c_DefNamespaces);
		}
		#endregion

		#region  Fields

		[System.Xml.Serialization.XmlAttribute("Language"), DefaultValue(c_DefLanguage)]
		ScriptLanguageEnum _language;
		internal const ScriptLanguageEnum c_DefLanguage = ScriptLanguageEnum.VB;

		C1PrintDocument _owner;
		StringCollection _externalAssemblies;
		StringCollection _namespaces;
		#endregion

		#region Constructor

		internal ScriptingOptions(C1PrintDocument owner)
		{
			_owner = owner;
			_externalAssemblies = new System.Collections.Specialized.StringCollection();
			_namespaces = new System.Collections.Specialized.StringCollection();
			// Both collections must exist before Reset, which fills them from the default arrays.
			// Reset sets _language directly, so construction does not ask the owner to build a
			// script engine.
			Reset();
		}
		#endregion

		#region Internal members

		internal void SetLanguage(ScriptLanguageEnum value)
		{
			_language = value;
			// With no owner there is no document whose engine needs rebuilding.
			if (_owner != null)
				_owner.CreateScriptEngine();
		}
		#endregion

		#region Public members

		public void Reset()
		{
			_language = ScriptingOptions.c_DefLanguage;
			ResetExternalAssemblies();
			ResetNamespaces();
		}

		public void AssignFrom(ScriptingOptions source)
		{
			// The language goes straight into the field, so unlike the Language setter no engine
			// rebuild happens here. The lists are copied entry by entry into this instance's own
			// collections.
			_language = source._language;
			_externalAssemblies.Clear();
			foreach (string s in source._externalAssemblies)
				_externalAssemblies.Add(s);
			_namespaces.Clear();
			foreach (string ns in source._namespaces)
				_namespaces.Add(ns);
		}

		public void Initialize(string[] externalAssemblies, string[] namespaces)
		{
			_externalAssemblies.Clear();
			// Replaces both lists wholesale and leaves the language untouched.
			_externalAssemblies.AddRange(externalAssemblies);
			_namespaces.Clear();
			_namespaces.AddRange(namespaces);
		}
		#endregion

		#region Public properties

		[Serialization.C1TypeSerialization(Serialization.C1TypeSerializationEnum.None)]
		[Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public StringCollection ExternalAssemblies
		{
			get { return _externalAssemblies; }
		}

		[Serialization.C1TypeSerialization(Serialization.C1TypeSerializationEnum.None)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public StringCollection Namespaces
		{
			get { return _namespaces; }
		}

		[DefaultValue(c_DefLanguage)]
		public ScriptLanguageEnum Language
		{
			get { return _language; }
			set
			{
				// The TalleRen language is rejected here. Setting the same value again does not
				// rebuild the engine.
				if (value == ScriptLanguageEnum.TalleRen)
					throw new Exception(Strings.ScriptingOptions.Errors.InvalidLanguage);
				if (_language != value)
					SetLanguage(value);
			}
		}
		#endregion

		#region Serializer

		[EditorBrowsable(EditorBrowsableState.Never)]
		public class Serializer : CodeDomSerializer
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override Object Serialize(IDesignerSerializationManager manager, Object value)
			{
				ScriptingOptions objToSerialize = value as ScriptingOptions;
				// The serializer for the base type writes the ordinary property statements, and
				// this method only adds to them.
				CodeDomSerializer baseSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(ScriptingOptions).BaseType, typeof(CodeDomSerializer));
				CodeStatementCollection statements = baseSerializer.Serialize(manager, value) as CodeStatementCollection;
				if (statements != null)
				{
					ExpressionContext ec = manager.Context[typeof(ExpressionContext)] as ExpressionContext;
					if (ec != null)
					{
						CodeExpression lhs = ec.Expression;
						// Each Insert(0) puts its Clear call first, so when both lists differ,
						// ExternalAssemblies.Clear ends up before Namespaces.Clear. Clearing first
						// drops the defaults that construction put in the lists, which would
						// otherwise stay ahead of whatever the following statements add.
						if (objToSerialize.ShouldSerializeNamespaces())
							statements.Insert(0, new CodeExpressionStatement(
								new CodeMethodInvokeExpression(
									new CodeMethodReferenceExpression(
										new CodePropertyReferenceExpression(lhs, "Namespaces"),
									"Clear"))));
						if (objToSerialize.ShouldSerializeExternalAssemblies())
							statements.Insert(0, new CodeExpressionStatement(
								new CodeMethodInvokeExpression(
									new CodeMethodReferenceExpression(
										new CodePropertyReferenceExpression(lhs, "ExternalAssemblies"),
									"Clear"))));
					}
				}
				return statements;
			}
		}
		#endregion
	}
	#endregion
}
