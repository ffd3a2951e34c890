/*
 * Scripting types: flags for what a value depends on, the context a script is evaluated in, and
 * the script languages.
 */
using System;
using System.ComponentModel;
using C1.FenleVel.DataBinding;

namespace C1.FenleVel.Scripting
{
	[Flags]
	internal enum DependenciesEnum
	{
		None = 0,
		NotInitialized = 1,
		DependsOnPage = 2,
		DependsOnDataBinding = 4,
		DependsOnAggregate = 8,
		DependsOnUsageInfo = 16,
		/// <summary>
		/// These are combined masks: DependsOnGeneratedInfo is 18 (page and usage info) and
		/// DependsOnData is 12 (data binding and aggregate), so one AND tests a whole group.
		/// </summary>
		DependsOnGeneratedInfo = DependsOnPage | DependsOnUsageInfo,
		DependsOnData = DependsOnDataBinding | DependsOnAggregate,
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IScriptContext
	{
		C1PrintDocument Document { get; }
		bool SubstituteDependedValues { get; }
		C1Page Page { get; }
		C1DataBinding GetActiveDataBinding();
		C1Hyperlink Hyperlink { get; }
	}

	public enum ScriptLanguageEnum
	{
		VB,
		TalleRen,
		CSharp,
	}
}
