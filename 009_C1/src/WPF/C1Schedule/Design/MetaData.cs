using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;

namespace C1.WPF.C1Schedule.Design
{
    internal class MetaData : IRegisterMetadata
    {
        public void Register()
        {
            // Attaches the "About" context menu to the controls it handles, without the runtime
            // assembly referencing design-time types.
            var builder = new AttributeTableBuilder();
            builder.AddCustomAttributes(typeof(C1CalendarBase), new FeatureAttribute(typeof(MenuActionsProvider)));
            builder.AddCustomAttributes(typeof(C1Scheduler), new FeatureAttribute(typeof(MenuActionsProvider)));
            builder.AddCustomAttributes(typeof(C1TimeSpanPicker), new FeatureAttribute(typeof(MenuActionsProvider)));
            MetadataStore.AddAttributeTable(builder.CreateTable());
        }
    }
}
