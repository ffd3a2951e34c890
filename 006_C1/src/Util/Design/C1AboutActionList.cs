/*
 * Provides a designer action list with one entry that opens an about box for the product object
 * passed in. GetSortedActionItems builds that entry, using the given display and description texts
 * when set and localized defaults otherwise; the default description names the product from the
 * executing assembly's AssemblyProductAttribute. The action item and ShowAboutBoxEventHandler both
 * end in ShowAboutBox, which hands the product object to ProviderInfo.
 */
using C1.Util.Licensing;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using C1.Util.Localization;

namespace C1.Util.Design
{

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class C1AboutActionList : DesignerActionList
    {
        private static readonly string s_display = C1Localizer.GetString("About...");
        /// <summary>
        /// Format string whose {0} takes the product name.
        /// </summary>
        private static readonly string s_description = C1Localizer.GetString("About {0}...");
        private object _c1product;
        private string _display;
        private string _description;
        public C1AboutActionList(IComponent component, object c1product)
            : base(component)
        {
            _c1product = c1product;
        }

        public C1AboutActionList(IComponent component, object c1product, string display, string description)
            : base(component)
        {
            _c1product = c1product;
            _display = display;
            _description = description;
        }

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			// Without a product object the list offers no items.
			if (_c1product == null)
				return null;
			string display = (string.IsNullOrEmpty(_display)) ? s_display : _display;
			// Display falls back on null or empty, description only on null, so an empty
			// description is kept.
			string description = (_description == null) 
				? string.Format(s_description, ((AssemblyProductAttribute)Attribute.GetCustomAttribute(
				Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute))).Product) 
				: _description;
			// The item names ShowAboutBox, which the designer resolves by reflection, so renaming
			// that method breaks it; the last argument also offers it as a designer verb under the
			// About category.
			return new DesignerActionItemCollection
			{
				new DesignerActionMethodItem(this, "ShowAboutBox", display, "About", description, true)
			};
		}

		public void ShowAboutBoxEventHandler(object sender, EventArgs e)
		{
			ShowAboutBox();
		}

		public void ShowAboutBox()
		{
			ProviderInfo.ShowAboutBox(_c1product);
		}
	}
}
