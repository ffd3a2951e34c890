using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Microsoft.Windows.Design.PropertyEditing;
using Microsoft.Windows.Design.Model;


using C1.WPF.TalleRen.Design;
using C1.Util.Localization;

namespace C1.WPF.TalleRen.VisualStudio.Design
{
	/// <summary>
	/// Represents the <see cref="CategoryEditor"/> for <see cref="TalleRen"/>.
	/// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class TalleRenCategoryEditor : CategoryEditor
	{
        /// <summary>
        /// Each editor instance loads its own copy of the resource dictionary that holds the
        /// template and its event handlers.
        /// </summary>
        private EditorResources res = new EditorResources();

		/// <summary>
		/// Initializes a new instance of the <see cref="TalleRenCategoryEditor"/> class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TalleRenCategoryEditor()
		{
		}

		/// <summary>
		/// Returns a value indicating whether this <see cref="CategoryEditor"/> can provide an editing experience for the specified property.
		/// </summary>
		/// <param name="property">A <see cref="PropertyEntry"/> that represents a property on a <see cref="C1DocumentViewer"/>.</param>
		/// <returns>True if this <see cref="CategoryEditor"/> can provide an editing experience for the specified property, otherwise False.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ConsumesProperty(PropertyEntry property)
		{
			// Force this category editor to be shown
			//
			return true;
		}

		/// <summary>
        /// Gets a value indicating the <see cref="DataTemplate"/> to display as the editor in the Properties Window.
		/// </summary>
		/// <value>
        /// The <see cref="DataTemplate"/>to display as the editor in the Properties Window.
		/// </value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override DataTemplate EditorTemplate
        {
            get
            {
                // The key must match the DataTemplate x:Key in EditorResources.xaml; a mismatch
                // makes this return null.
                return res["TalleRenCategoryEditorTemplate"] as DataTemplate;
            }
        }

		/// <summary>
		/// Gets an image representing to indicate if the currently selected object in the Properties Window has been customized from its default.
		/// </summary>
		/// <param name="desiredSize">The desired <see cref="Size"/> of the image to be returned.</param>
		/// <returns>An image to display next to the category</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override object GetImage(Size desiredSize)
		{
			// Returning null means no customization image is shown beside the category.
			return null;
		}

		/// <summary>
		/// Gets the name of the target category in the Properties Window that this <see cref="CategoryEditor"/> is for.
		/// </summary>
		/// <value>
		/// The name of the target category that this <see cref="CategoryEditor"/> is for.
		/// </value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string TargetCategory
		{
			// The category name must match the category that the viewer's properties are placed
			// in, or this editor is never used.
			get { return "TalleRen"; }
		}
	}
}
