/*
 * Computes an aggregate over every record of a data binding for use in script expressions. Value
 * evaluates an expression once per record and feeds the results to the aggregate function chosen
 * at construction; an optional domain expression filters the records. Any enumeration already in
 * progress is saved and resumed afterwards, so callers keep their current record.
 */
using C1.FenleVel.DataBinding;
using static C1.FenleVel.DataBinding.Aggregate;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using C1.TalleRen.Util.ScriptEngine;
using Expression = C1.TalleRen.Util.ScriptEngine.Expression;

namespace C1.FenleVel.Scripting.TalleRenScript.Wrappers
{
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class AggregateObject
	{
		internal C1DataBinding DataBinding;
		internal AggregateFuncEnum AggregateFunc;
		internal AggregateObject(C1DataBinding dataBinding, AggregateFuncEnum aggregateFunc)
		{
			this.DataBinding = dataBinding;
			this.AggregateFunc = aggregateFunc;
		}

		private object Evaluate(Expression expr, Expression domain)
		{
			// Returns null when no function exists for the kind, or when the binding's handler is
			// not a DataHandlerTalleRenBase.
			AggFuncBase aggFunc = AggFuncBase.GetFunc(AggregateFunc);
			if ( aggFunc == null )
			{ return null; }
			DataHandlerTalleRenBase dh = DataBinding.DataHandler as DataHandlerTalleRenBase;
			if ( dh == null )
			{ return null; }

			DataHandlerPosition position;
			bool dataEnumerationStarted = dh.DataEnumerationStarted;
			// If enumeration is already running, the current position is saved and the handler
			// rewinds to the first record; otherwise a fresh enumeration is begun.
			if ( dataEnumerationStarted )
			{
				position = dh.GetPosition();
				dh.First();
			}
			else
			{
				position = null;
				dh.BeginDataEnumeration();
			}

			try
			{
				while ( dh.InternalMoveNext(true) )
				{
					// A record counts when the domain evaluates to a nonzero int, e.g. 1 includes
					// it and 0 skips it.
					if ( domain == null || (int)domain.Evaluate() != 0 )
					{
						object value =  expr.Evaluate();
						aggFunc.Iterate(value, true);
					}
				}
				return aggFunc.GetValue();
			}
			finally
			{
				// Restores the saved position or ends the enumeration this call began, even if
				// evaluation throws.
				if ( dataEnumerationStarted )
				{ dh.SetPosition(position); }
				else
				{ dh.EndDataEnumeration(); }
			}
		}  
		public object Value(Expression expr)
		{
			return Evaluate(expr, null);
		}

		public object Value(Expression expr, Expression domain)
		{
			return Evaluate(expr, domain);
		}
	}
}
