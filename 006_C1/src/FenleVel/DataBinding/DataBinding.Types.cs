/*
 * Enums and contracts for data binding: aggregate functions, command and provider kinds, running
 * scope and sort order, plus the interfaces that a data handler, a binding owner and a field
 * collection owner implement. IDataHandler extends IScriptContext, so a handler can be passed
 * wherever a script context is expected, and it is disposable.
 */
using System;
using System.ComponentModel;
using C1.FenleVel.Scripting;

namespace C1.FenleVel.DataBinding
{
	public enum AggregateFuncEnum
	{
		Sum,
		Average,
		Count,
		Min,
		Max,
		CountDistinct,
		First,
		Last,
		Var,
		VarP,
		StDev,
		StDevP,
	}

	public enum CommandTypeEnum
	{
		Text,
		StoredProcedure,
		TableDirect,
	}

	public enum DataProviderEnum
	{
		SQL,
		OLEDB,
		ODBC,
		Oracle,
		XmlFile,
	}

	public enum RunningEnum
	{
		Document,
		Group,
	}

	public enum SortDirectionEnum
	{
		Ascending,
		Descending,
	}

	/// <summary>
	/// Values returned by GetPosition are of type DataHandlerPosition and can be given back to
	/// SetPosition; the interface itself fixes nothing about what they contain.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IDataHandler : IScriptContext, IDisposable
	{
		void BeginDataEnumeration();
		void EndDataEnumeration();
		void First();
		bool MoveNext();
		void BeginGroupEnumeration();
		void EndGroupEnumeration();
		void GroupFirst();
		bool GroupMoveNext();
		object GetValue(string fieldName);
		IDataHandler CreateGroupDataHandler(C1DataBinding owner);
		void GetFields(FieldCollection fields);
		DataHandlerPosition GetPosition();
		void SetPosition(DataHandlerPosition position);
		bool IsOnLastRecord();
		C1DataBinding Owner { get; }
		bool DataEnumerationStarted { get; }
		int RowNumber { get; }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IDBDataHandler : IDataHandler, IScriptContext, IDisposable
	{
		DataSet DataSet { get; }
		object GetFieldValue(string fieldName);
	}

	internal interface IDataBindingOwner
	{
		C1PrintDocument GetDocument();
		C1DataBinding GetParentDataBinding(C1DataBinding child);
		IDocumentLocation GetDocumentLocation();
	}

	public interface IFieldCollectionOwner : ICollectionOwner
	{
		object GetFieldValue(Field field);
	}
}
