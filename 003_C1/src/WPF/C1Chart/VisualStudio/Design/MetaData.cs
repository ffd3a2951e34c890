/*
 * Registers the context-menu provider and the default initializer as design-time features of the
 * chart type, publishing both in one attribute table to the designer metadata store.
 */
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;

namespace C1.WPF.C1Chart.VisualStudio.Design
{
    internal class MetaData : IRegisterMetadata
    {
        public void Register()
        {
            var builder = new AttributeTableBuilder();
            builder.AddCustomAttributes(typeof(C1Chart),
				new FeatureAttribute(typeof(MenuActionsProvider)));
			builder.AddCustomAttributes(typeof(C1Chart), new FeatureAttribute(typeof(C1ChartInitializer)));
            MetadataStore.AddAttributeTable(builder.CreateTable());
        }
    }
}
