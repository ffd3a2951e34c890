/*
 * Registers design-time metadata with the WPF designer. The custom context menu provider becomes a
 * feature of DocumentViewer, and TalleRenCategoryEditor becomes the category editor of
 * C1DocumentViewer.
 */
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel.Design;
using System.ComponentModel;

using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Features;

using C1.WPF.TalleRen;
using C1.WPF.TalleRen.VisualStudio.Design;


namespace C1.WPF.TalleRen.VisualStudio.Design
{
    class Metadata : IRegisterMetadata
    {
        #region IRegisterMetadata Members

        public void Register()
        {
            AttributeTableBuilder builder = new AttributeTableBuilder();

            // make sure special context menu provider can be found
            builder.AddCustomAttributes(
                typeof(System.Windows.Controls.DocumentViewer),
                new FeatureAttribute(typeof(C1.WPF.TalleRen.VisualStudio.Design.C1CustomContextMenuProvider)));

            // The menu feature is attached to the base DocumentViewer type, so it reaches every
            // DocumentViewer. The provider's commands act only on a C1DocumentViewer.
            builder.AddCustomAttributes(
                typeof(C1DocumentViewer),
                new EditorAttribute(typeof(TalleRenCategoryEditor), typeof(TalleRenCategoryEditor)));

            // None of the attributes take effect until the built table is added to the metadata
            // store.
            MetadataStore.AddAttributeTable(builder.CreateTable());
        }

        #endregion
    }
}
