using System.Resources;
using System.ComponentModel;
using System.Globalization;


namespace C1.WPF.TalleRen.VisualStudio.Design.Properties
{
    using System.Reflection;

    /// <summary>
    /// Strongly-typed and parameterized string resources.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager _resMgr;
        private static CultureInfo _resCulture;

        // constructor
        internal Resources() { }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                // The manager is created lazily without locking; a race only builds a duplicate
                // instance.
                if ((_resMgr == null))
                {
                    // The base name "Resources" must match the manifest resource name embedded in
                    // this assembly.
                    ResourceManager temp = new ResourceManager("Resources", typeof(C1.WPF.TalleRen.VisualStudio.Design.Properties.Resources).Assembly);
                    _resMgr = temp;
                }
                return _resMgr;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            // When this is null, lookups use the thread's current UI culture.
            get { return _resCulture; }
            set { _resCulture = value; }
        }
    }
}
