using System;
using System.Drawing.Drawing2D;

namespace C1.FenleVel
{
    #region ** Long operations
	
	#region ** LongOperationEventArgs
	/// <summary>
	/// Provides data for long operation.
	/// </summary>
	public class LongOperationEventArgs : EventArgs
    {
		#region ** fields
        private bool _canCancel;
        private bool _cancel;
        private double _complete;
        #endregion
        #region ** constructor
		/// <summary>
		/// Initializes new instance of <b>LongOperationEventArgs</b> class.
		/// <b>Cancel</b> is intialized with <b>false</b>.
		/// </summary>
		public LongOperationEventArgs() 
		{ 
		} 
		/// <summary>
		/// Initializes new instance of <b>LongOperationEventArgs</b> class.
		/// <b>Cancel</b> is intialized with <b>false</b>.
		/// </summary>
		/// <param name="complete">Complete value from 0 to 1.</param>
		public LongOperationEventArgs(double complete)
		{
            // Completion is a fraction, not a percentage: 0.5 means half done, while 50 or -0.1
            // throws.
            if (complete < 0 || complete > 1)
            {
                // Raised before any field is set, so no half-built instance escapes.
                throw new ArgumentOutOfRangeException();
            }
            _complete = complete;
		}
        /// <summary>
        /// Initializes new instance of <b>LongOperationEventArgs</b> class.
        /// <b>Cancel</b> is intialized with <b>false</b>.
        /// </summary>
        /// <param name="complete">Complete value from 0 to 1.</param>
        /// <param name="canCancel">Value indicating possibility of cancelling operation.</param>
        public LongOperationEventArgs(double complete, bool canCancel)
            : this(complete)
        {
            // The chained constructor has already validated complete, so only the cancel flag is
            // left to store.
            _canCancel = canCancel;
        }
        /// <summary>
        /// Initializes new instance of <b>LongOperationEventArgs</b> class.
        /// <b>Cancel</b> is intialized with <b>false</b>.
        /// </summary>
        /// <param name="canCancel">Value indicating possibility of cancelling operation.</param>
        public LongOperationEventArgs(bool canCancel)
        {
            // Complete stays at its default of 0 with this overload.
            _canCancel = canCancel;
        }
		#endregion
        #region ** object model
        /// <summary>
        /// Gets value indicating the amount of completion of long operation.
        /// </summary>
        public double Complete
        {
            get { return _complete; }
        }
        /// <summary>
        /// Gets value indicating possibility of break the operation.
        /// </summary>
        public bool CanCancel
        {
            get { return _canCancel; }
        }
        /// <summary>
        /// Gets or sets value indicating to cancel operation.
        /// </summary>
        public bool Cancel
        {
            // Read back by the code that raised the event once handlers return.
            get { return _cancel; }
            set
            {
                // Cancellation is only accepted when the raiser declared the operation
                // cancellable; setting Cancel, even to false, otherwise throws, so handlers should
                // check CanCancel first.
                if (!CanCancel)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _cancel = value;
            }
        }
        #endregion
    }
	#endregion

    #endregion
}
