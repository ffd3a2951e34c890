/*
 * Runs a parsed script as a linked chain of statement objects. Each statement does its own work
 * and then runs the one in _next, so calling Execute on the first statement runs the whole
 * program. Branch and loop bodies are chains of their own, started through the same Execute call.
 */
using System;
using System.Collections;

namespace C1.TalleRen.Util.ScriptEngine
{
    internal class Statement
    {
        internal Statement _next;
		// statements know how to execute and link to next statement
		internal Statement()
        {
        }
        public virtual void Execute()
        {	// execute this statement and the one after it
            if (_next != null) { _next.Execute(); }
        }
    }
	// ** Assign statement (Name = "value")
	internal class AssignStatement: Statement
    {
        internal UserExpression _lValue;
        internal Expression _expr;
        public override void Execute()
        {	// set value for lvalue (or just evaluate it)
            if (_lValue != null) {
                _lValue.SetObjectValue(_expr.Evaluate());
            } else {
                _expr.Evaluate();
            }
            base.Execute();
        }
	}
	// ** If statement (If x Then... ElseIf...Then... Else... End If)
	internal class IfStatement: Statement
    {
        internal ArrayList _tests;
        internal ArrayList _blocks;

        internal IfStatement()
        {
            _tests  = new ArrayList();
            _blocks = new ArrayList();
        }
        public override void Execute()
        {
            // _tests and _blocks are parallel lists. The first test whose value converts to a
            // nonzero double runs the block at the same index, and the break skips every later
            // test.
            for (int i=_tests.Count, k=0; k<i; k++) {
                Expression tst = (Expression)_tests [k];
                if (Expression.CDbl(tst.Evaluate())!=0) {
                    Statement stm = (Statement)_blocks[k];
                    stm.Execute();
                    break;
                }
            }
            base.Execute();
        }
    }
	// ** For/Next statement (For name = start To stop Step value)
	internal class ForStatement: Statement
    {
        internal AssignStatement _for;
        internal Expression _to;
        internal Expression _step;
        internal Statement _body;
        public override void Execute()
        {
            _for.Execute();
            // A missing Step defaults to 1. Step and To are evaluated once, before the first pass,
            // so changes the body makes to them do not move the bounds.
            double step = (_step == null)? 1: Expression.CDbl(_step.Evaluate());
            double stop = Expression.CDbl(_to.Evaluate());
            if (step == 0.0) 
                throw new System.Exception("Infinite loop (STEP value is zero).");
            while (true) {
                // The loop variable is read again on every pass, so the body can change it. For
                // example, start 1, To 3 and Step 1 run the body with 1, 2 and 3, and leave the
                // variable at 4.
                double start = Expression.CDbl(_for._lValue.GetObjectValue());
                if ((step>0 && start> stop)||
                    (step<0 && start< stop))
                    break;
                _body.Execute();
                _for._lValue.SetObjectValue(Expression.CDbl(_for._lValue.GetObjectValue())+step);
            }
            base.Execute();
        }
	}
	// ** While/Wend statement (While condition...Wend)
	internal class WhileStatement: Statement
    {
        internal Expression _expr;
        internal Statement _body;
        public override void Execute()
        {
            // The condition is evaluated again before every pass, and the loop runs while it
            // converts to a nonzero double.
            while (Expression.CDbl(_expr.Evaluate())!=0)
            {
                _body.Execute();
            }
            base.Execute();
        }
	}
}
