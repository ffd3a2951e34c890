namespace C1.FenleVel
{
    /// <summary>
    /// Provides data for the <see cref="C1PrintDocument.ConfigurePage">ConfigurePage</see> event.
    /// </summary>
    public class PageConfigureEventArgs : PageEventArgs
    {
        PageLayout _pageLayout;

        internal PageConfigureEventArgs(C1Page page, PageLayout pageLayout) : base(page)
        {
            _pageLayout = pageLayout;
        }

        /// <summary>
        /// Gets page layout information.
        /// </summary>
        public PageLayout PageLayout
        {
            get { return _pageLayout; }
            set { _pageLayout = value; }
        }
    }
}
