using System;

namespace C1.FenleVel
{
    /// <summary>
    /// Provides data for the <see cref="C1PrintDocument.PageGenerated"/> event.
    /// </summary>
    public class PageEventArgs : System.EventArgs
    {
        C1Page _page;

        internal PageEventArgs(C1Page page)
        {
            _page = page;
        }

        /// <summary>
        /// Gets current page.
        /// </summary>
        public C1Page Page
        {
            get { return _page; }
        }
    }
}
