/*
 * Finds the report that owns the object being edited, so the design-time editors and converters
 * can read its fields and report list.
 */
using System.ComponentModel;
using System.Reflection;

namespace C1.TalleRen.Design
{
	class Util
	{
		internal static TalleRen GetReport(ITypeDescriptorContext ctx)
		{
			if (ctx == null)
				return null;

			object obj = ctx.Instance;
			// Wrappers exposing a custom type descriptor are replaced by the real property owner.
			if (obj is ICustomTypeDescriptor)
				obj = ((ICustomTypeDescriptor)obj).GetPropertyOwner(ctx.PropertyDescriptor);

			TalleRen rpt = obj as TalleRen;
			if (obj is Field)
				rpt = ((Field)obj).ParentReport;
			if (obj is Section)
				rpt = ((Section)obj).ParentReport;
			if (obj is Group)
				rpt = ((Group)obj).ParentReport;
			if (obj is DataSource)
				rpt = ((DataSource)obj).ParentReport;
			if (obj is Layout)
				rpt = ((Layout)obj).ParentReport;
			if (rpt == null && obj != null)
			{
				// Other types are reached through a public ParentReport property by reflection;
				// the result is null if there is none.
				PropertyInfo pi = obj.GetType().GetProperty("ParentReport");
				if (pi != null)
					rpt = pi.GetValue(obj, null) as TalleRen;
			}

			return rpt;
		}
	}
}
