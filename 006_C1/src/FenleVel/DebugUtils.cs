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
		}
	}
}
