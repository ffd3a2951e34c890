/*
 * Lets a script read and write values held in host objects. A user expression keeps the host
 * object as its token's literal, followed by a list of parts. Strings are member names and
 * ArrayLists are argument lists. ResolveObject walks these parts with reflection, reading
 * properties, calling methods or indexing, until only the last part is left. GetObjectValue and
 * SetObjectValue use that walk to read or write the final property, or else fall back to a
 * property named Value. ScriptValueWrapper objects are treated as plain holders. Evaluate itself
 * goes through the script engine.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace C1.TalleRen.Util.ScriptEngine
{
    class UserExpression : ParmExpression
	{
		ScriptEngine _script;
		internal UserExpression(ScriptEngine s, Token tk, ArrayList parms)
		{
			_script = s;
			_token  = tk;
			_parms  = parms;
		}
		public override object Evaluate()
		{	// get object/value current value from user
			return _script.GetObjectValue(this);
		}
		public object UserObject {
			get {
				return _token._literal;
			}
		}
		/// <summary>
		/// IgnoreCase lets script names differ in case from member names. Both static and instance
		/// members are searched.
		/// </summary>
		static BindingFlags _bindFlags = (BindingFlags.IgnoreCase |BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
		internal object GetObjectValue()
		{
			object obj = this.UserObject;
			// Strings and value types are already values and are returned without any reflection.
			if (obj is string || obj.GetType().IsValueType)
				return obj;
			if (obj is ScriptValueWrapper)
				return ((ScriptValueWrapper)obj).Value;
			PropertyInfo pi;
			this.ResolveObject(out pi, out obj);
			// After the walk, a plain value with no property pending is returned as it is, for
			// example a number returned by a method call.
			if (obj != null && pi == null) {
                if (obj is string || obj.GetType().IsValueType)
					return obj;
			}
			if (pi != null)
				return pi.GetValue(obj, null);
			// With no parts at all, an object that exposes a Value property yields that property,
			// so a bare name reads the object's value.
			if (ParmCnt == 0) {
				pi = obj.GetType().GetProperty("Value", _bindFlags);
				if (pi != null)
					return pi.GetValue(obj, null);
			}
			return obj;
		}
		internal void SetObjectValue(object value)
		{
			object obj = this.UserObject;
			if (obj is ScriptValueWrapper) {
				((ScriptValueWrapper)obj).Value = value;
				return;
			}
			PropertyInfo pi;
			this.ResolveObject(out pi, out obj);
			// When the walk leaves no property pending, the write goes to the object's Value
			// property.
			if (pi == null)  pi = obj.GetType().GetProperty("Value", _bindFlags);
			SetPropertyCoerce(pi, obj, value);
		}
		internal void ResolveObject(out PropertyInfo pi, out object obj)
		{
			obj = this.UserObject;
			pi = null;
			// Each pass consumes one part, or two when a name is followed by an argument list. pi
			// stays non-null only when the final part is a property, so callers can read or write
			// that property on obj.
			for (int i=0; i<ParmCnt; i++) {
				object[] args = null;
				Type[] types = new Type[0];
                Type type = obj.GetType();
				if (_parms[i] is string) {									// property/method/name
					string name = (string)_parms[i];
					if (i<ParmCnt-1 && _parms[i+1] is ArrayList) {          // followed by argument list: method?
						i++;
						ArrayList list = (ArrayList)_parms[i];
						args = new object[list.Count];
						types = new Type[list.Count];
						for (int j=0; j<list.Count; j++) {
							args[j] = ((Expression)list[j]).Evaluate();
							types[j] = args[j].GetType();
						}
					}
					// Members declared on the object's own type are tried first. Inherited members
					// are tried next, with the same argument types.
					pi = type.GetProperty(name, _bindFlags | BindingFlags.DeclaredOnly, null, null, types, null);
					if (pi == null) pi = type.GetProperty(name, _bindFlags, null, null, types, null);
					if (pi != null) {
						if (pi != null && i<ParmCnt-1) {
							obj = pi.GetValue(obj, null);						// read/write property
							pi = null;
						}
					}
					else {
						MethodInfo mi = type.GetMethod(name, _bindFlags | BindingFlags.DeclaredOnly, null, types, null);
						if (mi == null) mi = type.GetMethod(name, _bindFlags, null, types, null);
						// The looser lookup finds a method by name alone. It keeps the method only
						// if its parameter count matches, and converts each argument to the
						// parameter's type with Types.Coerce, for example a double 2.0 passed to
						// an int parameter.
						if (mi == null) {													// exact method not found; allow variable number of args
							mi = type.GetMethod(name, _bindFlags);
							if (mi != null) {
								ParameterInfo[] parms = mi.GetParameters();
								if (parms.Length == args.Length) {
									for (int k=0; k<args.Length; k++) {
										args[k] = Types.Coerce(args[k], parms[k].ParameterType);
									}
								}
								else {													// param list doesn't match; don't use this method info
									mi = null;
								}
							}
						}
						if (mi != null) {
							obj = mi.Invoke(obj, args);									// it's a method; convert arg types
							pi = null;
						}
						else {															// no property, no method... maybe item?
							if (args != null) {
								// When a name other than Item has arguments, that name's value is
								// read first and then indexed. For example, Rows(2) reads the Rows
								// property and then calls its Item indexer with 2.
								if (string.Compare(name, "Item", true, Expression._cinfo) != 0) {
									pi = type.GetProperty(name, _bindFlags | BindingFlags.DeclaredOnly);
									if (pi == null) pi = type.GetProperty(name, _bindFlags);
									if (pi != null) {							// look for a default property
										obj = pi.GetValue(obj, null);			// get the default property
										type = obj.GetType();
									}
								}
								for (int k=0; k<args.Length; k++) {				// convert double (our native type) to int for indexing
									if (args[k] is double) {					// (objects may require it; the runtime won't do it)
										args[k] = (int)((double)args[k]);
										types[k] = typeof(int);
									}
								}
								pi = type.GetProperty("Item", _bindFlags | BindingFlags.DeclaredOnly, null, null, types, null);
								if (pi == null) pi = type.GetProperty("Item", _bindFlags, null, null, types, null);
								if (pi != null) {
									obj = pi.GetValue(obj, args);					// this is an item property
									pi = null;
								}
								else if (obj is IList && types.Length==1 && types[0]==typeof(int)) {
									obj = ((IList)obj)[(int)args[0]];				// this is an array item
									pi = null;
								}
								else throw new ApplicationException("Property/method not found: "+name);	// not found; can't index non-arrays
							}
							else {
								throw new ApplicationException("Property/method not found: "+name);
							}
						}
					}
				}
				else {
					// A bare argument list calls a method named Value. It first tries the raw list
					// entries, then the list with its Expression entries evaluated. Either match
					// ends the walk. If neither matches, pi is cleared and the walk stops without
					// an error.
					if (_parms[i] is ArrayList) {									// indexed property (non-standard indexers)
						ArrayList list = (ArrayList)_parms[i];
						args  = new object[list.Count];
						types = new Type[list.Count];
						for (int j=0; j<list.Count; j++) {
							args[j] = list[j];
							types[j] = args[j].GetType();
						}
						MethodInfo mi = type.GetMethod("Value",_bindFlags, null, types, null);
						if (mi != null) {
							obj = mi.Invoke(obj, args);
							pi = null;
							break;
						}
						for (int j=0; j<list.Count; j++) {
							if (list[j] is Expression) {
								args[j] = ((Expression)list[j]).Evaluate();
								types[j] = args[j].GetType();
							}
						}
						mi = type.GetMethod("Value",_bindFlags, null, types, null);
						if (mi != null) {
							obj = mi.Invoke(obj, args);
							pi = null;
							break;
						}
					}
					pi = null;
					break;
				}
			}
		}
		/// <summary>
		/// Converts the value to the property's type before setting it. It tries the type's
		/// TypeConverter first. Next come fixed cases for bool, float and the two Color types,
		/// which read a number as an OLE color. Last, it parses the value's text with the script
		/// culture, which turns names such as enum member text into the enum.
		/// </summary>
		private void SetPropertyCoerce(PropertyInfo pi, object obj, object value)
		{
			TypeConverter conv = TypeDescriptor.GetConverter(pi.PropertyType);
			if (conv == null) {
				pi.SetValue(obj, value, null);
				return;
			}
			if (value != null && conv.CanConvertFrom(value.GetType())) {
				value = conv.ConvertFrom(value);
				pi.SetValue(obj, value, null);
				return;
			}
			// Any nonzero number becomes true, so -1 and 2 both set the property to true.
			if (pi.PropertyType == typeof(bool)) {
				pi.SetValue(obj, Expression.CDbl(value)!=0, null);
				return;
			}
			if (pi.PropertyType == typeof(float)) {
				pi.SetValue(obj, (float)Expression.CDbl(value), null);
				return;
			}
			if (pi.PropertyType == typeof(System.Drawing.Color)) {
				pi.SetValue(obj, System.Drawing.ColorTranslator.FromOle((int)Expression.CDbl(value)), null);
				return;
			}
			if (pi.PropertyType == typeof(System.Windows.Media.Color)) {
				pi.SetValue(obj, C1.FenleVel.Utils.ToWpfColor(System.Drawing.ColorTranslator.FromOle((int)Expression.CDbl(value))), null);
				return;
			}
			if(value != null && pi.PropertyType != typeof(object)) {
				// Need for handling enum values in attributes arrays i.e. (Format, Layout ect)
				try {
					object val = conv.ConvertFromString(null, Expression._cinfo, value.ToString());
					if (val != null) value = val;
				} catch {}
			}
			pi.SetValue(obj, value, null);
		}
	}
}
