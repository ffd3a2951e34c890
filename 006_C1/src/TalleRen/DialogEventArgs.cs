using System;
using System.Windows;
using System.Windows.Forms;

namespace C1.TalleRen
{
	/// <summary>
	/// The DialogEventArgs event arguments for dialog events.
	/// </summary>
	public class DialogEventArgs : EventArgs
	{
		/// <summary>
		/// The 'Dialog' argument contains a pointer to the dialog that is about to be displayed.
		/// </summary>
		public readonly Form Dialog;
		/// <summary>
		/// Set this to false to prevent the dialog from being displayed.
		/// </summary>
		public bool ShowDialog;
		/// <summary>
		/// The 'Parameters' argument contains a pointer to the collection of report parameters.
		/// </summary>
		public readonly ReportParameterCollection Parameters;
		/// <summary>
		/// Parameters is read from the dialog itself, so handlers editing it change what the dialog
		/// shows. The dialog is shown unless a handler clears ShowDialog.
		/// </summary>
		internal DialogEventArgs(ReportParameterDialog dialog)
		{
			Dialog = dialog;
			Parameters = dialog.Parameters;
			ShowDialog = true;
		}
	}
}
