/*
 * Compiles script text into in-memory assemblies and caches one instance for each script and
 * option set. CreateScriptObject builds a CodeDom unit holding a public class that derives from
 * GetScriptObjectType, and lets BuildScriptObject add the method that holds the script. It then
 * compiles with the provider chosen by ScriptingOptions.Language and creates an instance.
 * GetScriptObject searches Objects first and compiles only on a miss. Each object records the
 * namespaces and assemblies it was built with, so identical text compiled under different options
 * stays separate.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using VBCodeProvider = Microsoft.VisualBasic.VBCodeProvider;

namespace C1.FenleVel.Scripting.NetScript
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class ScriptManagerBase<TContext> where TContext: IScriptContext
	{
		private const string c_Namespace = "C1.FenleVel.Scripting.Temp";
		private const string c_ClassName = "Script";

		/// <summary>
		/// The cache for this manager; GetScriptObject locks it around both the search and the
		/// insert.
		/// </summary>
		private List<ScriptObjectBase> _objects = new List<ScriptObjectBase>();

		#region Script objects

		[EditorBrowsable(EditorBrowsableState.Never)]
		public abstract class ScriptObjectBase
		{
			/// <summary>
			/// ScriptBase and ExpressionBase set Context for a single call and reset it afterwards.
			/// Script, Namespaces and ExternalAssemblies form the cache key.
			/// </summary>
			internal TContext Context;
			internal string Script;
			internal string[] Namespaces;
			internal string[] ExternalAssemblies;
		}

		#endregion

		#region Code compiling

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected abstract Type GetScriptObjectType();

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected abstract void BuildScriptObject(CodeTypeDeclaration ctd, string script);

		/// <summary>
		/// Resolves an assembly name to a path for the compiler. It tries a rooted path as given,
		/// then a file beside this assembly, then an already loaded assembly with the same simple
		/// name (case-insensitive), then Assembly.LoadWithPartialName. If all of these fail, the
		/// name is returned unchanged.
		/// </summary>
		private static string GetFullAssemblyPath(string assemblyFileName)
		{
			// Check whether 'assemblyFileName' is already full
			if (Path.IsPathRooted(assemblyFileName))
			{
				return assemblyFileName;
			}
				// Check whether 'assemblyFileName' is in directory of current assembly
			else
			{
				string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), assemblyFileName);
				if (File.Exists(path))
				{
					return path;
				}
			}

			// Drops the extension so that "Foo.dll" compares against the simple name "Foo".
			string assemblyName = Path.GetFileNameWithoutExtension(Path.GetFileName(assemblyFileName));

			// Check loaded assemblies
			foreach (Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (string.Compare(ass.GetName().Name, assemblyName, true) == 0)
				{
					return ass.Location;
				}
			}

			// Check assemblies in GAC
			try
			{
				// LoadWithPartialName returns null when nothing is found. The exception that
				// reading Location then throws is swallowed, and the search falls through.
				Assembly ass = Assembly.LoadWithPartialName(assemblyName);
				return ass.Location;
			}
			catch
			{
			}

			return assemblyFileName;
		}

		protected static CodeDomProvider CreateCodeProvider(TContext context)
		{
			switch (context.Document.ScriptingOptions.Language)
			{
				case ScriptLanguageEnum.VB:
					return new VBCodeProvider();
				case ScriptLanguageEnum.CSharp:
					return new CSharpCodeProvider();
			}
			return null;
		}

		/// <summary>
		/// A hit needs identical script text and matching namespace and assembly options.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual ScriptObjectBase FindScriptObject(TContext context, string script)
		{
			ScriptingOptions so = context.Document.ScriptingOptions;
			foreach (ScriptObjectBase item in Objects)
			{
				if (item.Script == script && CompareScriptingOptions(item, so))
					return item;
			}
			return null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual ScriptObjectBase CreateScriptObject(TContext context, string script, out string errorMessage)
		{
			ScriptingOptions so = context.Document.ScriptingOptions;

			// Compile unit
			CodeCompileUnit compileUnit = new CodeCompileUnit();
			// The executing assembly is always referenced, because the generated class derives
			// from script object types defined in it.
			compileUnit.ReferencedAssemblies.Add(Assembly.GetExecutingAssembly().Location);
			foreach (string externalAssembly in so.ExternalAssemblies)
			{
				compileUnit.ReferencedAssemblies.Add(GetFullAssemblyPath(externalAssembly));
			}

			// Namespace
			CodeNamespace ns = new CodeNamespace(c_Namespace);
			compileUnit.Namespaces.Add(ns);
			foreach (string _namespace in so.Namespaces)
			{
				ns.Imports.Add(new CodeNamespaceImport(_namespace));
			}

			// Type
			CodeTypeDeclaration ctd = new CodeTypeDeclaration(c_ClassName);
			ctd.Attributes = MemberAttributes.Public;
			ctd.IsClass = true;
			ctd.BaseTypes.Add(GetScriptObjectType());
			ns.Types.Add(ctd);

			BuildScriptObject(ctd, script);

			// Compiler parameters
			CompilerParameters cp = new CompilerParameters();
			cp.GenerateInMemory = true;
			cp.GenerateExecutable = false;
			cp.IncludeDebugInformation = false;

			// Code provider
			CodeDomProvider codeProvider = CreateCodeProvider(context);

			// Compile and return
			CompilerResults cr = codeProvider.CompileAssemblyFromDom(cp, new CodeCompileUnit[] { compileUnit });
			// All compiler errors are joined with CRLF into one message, and no object is created.
			if (cr.Errors.Count > 0)
			{
				StringBuilder sb = new StringBuilder(cr.Errors[0].ErrorText);
				for (int i = 1; i < cr.Errors.Count; i++)
				{
					sb.Append("\r\n");
					sb.Append(cr.Errors[i].ErrorText);
				}
				errorMessage = sb.ToString();
				return null;
			}
			else
			{
				Assembly assembly = cr.CompiledAssembly;
				Type type = assembly.GetType(c_Namespace + "." + c_ClassName);
				ScriptObjectBase result = (ScriptObjectBase)Activator.CreateInstance(type);
				result.Script = script;
				// A list is stored as null when ShouldSerialize reports nothing to save, which
				// matches the null test in CompareScriptingOptions.
				if (so.ShouldSerializeNamespaces())
				{
					result.Namespaces = Utils.StringCollectionToArray(so.Namespaces);
				}
				else
				{
					result.Namespaces = null;
				}
				if (so.ShouldSerializeExternalAssemblies())
				{
					result.ExternalAssemblies = Utils.StringCollectionToArray(so.ExternalAssemblies);
				}
				else
				{
					result.ExternalAssemblies = null;
				}
				errorMessage = null;
				return result;
			}
		}

		/// <summary>
		/// The lock is released while compiling, so the search and the insert are separate critical
		/// sections.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected ScriptObjectBase GetScriptObject(TContext context, string script, out string errorMessage)
		{
			errorMessage = null;
			ScriptObjectBase result = null;
			lock (Objects)
			{
				result = FindScriptObject(context, script);
				if (result != null)
					return result;
			}

			result = CreateScriptObject(context, script, out errorMessage);
			if (result == null)
				return null;

			lock (Objects)
			{
				Objects.Add(result);
			}

			return result;
		}

		/// <summary>
		/// True when namespaces and external assemblies each match. A side matches when its stored
		/// array is null and the options have nothing to serialize, or when
		/// Utils.CompareStringCollectionAndArray returns true.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected static bool CompareScriptingOptions(ScriptObjectBase so, ScriptingOptions scriptingOptions)
		{
			return ((so.Namespaces == null && !scriptingOptions.ShouldSerializeNamespaces()) ||
				Utils.CompareStringCollectionAndArray(scriptingOptions.Namespaces, so.Namespaces)) &&
				((so.ExternalAssemblies == null && !scriptingOptions.ShouldSerializeExternalAssemblies()) ||
				Utils.CompareStringCollectionAndArray(scriptingOptions.ExternalAssemblies, so.ExternalAssemblies));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected List<ScriptObjectBase> Objects
		{
			get { return _objects; }
		}

		#endregion
	}
}
