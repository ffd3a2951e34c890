<<<<<<< HEAD
using System;
using System.Diagnostics;
using System.Globalization;

namespace C1.FenleVel.Debug
{
	/// <summary>
	/// Writes diagnostic messages of the engine to the trace listeners.
	/// </summary>
	internal static class DebugUtils
	{
		/// <summary>
		/// Formats the message with the invariant culture and writes it as one trace line,
		/// prefixed with the engine name so it can be told apart in a shared trace log.
		/// </summary>
		public static void WriteLine(string format, params object[] args)
		{
			string message = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
			Trace.WriteLine(message, "C1.FenleVel");
=======
namespace C1.FenleVel.Debug
{
	/// <summary>
	/// Diagnostic output of the document engine, written to the debug listeners (debug builds only).
	/// </summary>
	internal static class DebugUtils
	{
		[System.Diagnostics.Conditional("DEBUG")]
		public static void WriteLine(string format, params object[] args)
		{
			System.Diagnostics.Debug.WriteLine(string.Format(format, args));
>>>>>>> main
		}
	}
}
