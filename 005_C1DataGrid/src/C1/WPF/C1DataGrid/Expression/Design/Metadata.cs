using Microsoft.Windows.Design;


namespace C1.WPF.C1DataGrid.Expression.Design
{
    /// <summary>
    /// Class designated for registering metadata at runtime.
    /// </summary>
    public class Metadata : C1.WPF.C1DataGrid.Design.MetadataBase, Microsoft.Windows.Design.Metadata.IRegisterMetadata
    {
        static Metadata() {
        }

        /// <summary>
        /// Exposes metadata at runtime.
        /// </summary>
        public override void Register() {
            // Base registration runs first, so everything MetadataBase registers is in place
            // before this class adds its own table.
            base.Register();
            Microsoft.Windows.Design.Metadata.AttributeTableBuilder builder =
                new Microsoft.Windows.Design.Metadata.AttributeTableBuilder();
            // The builder gets no attributes here, so this table adds nothing beyond what the base
            // registered.
            Microsoft.Windows.Design.Metadata.MetadataStore.AddAttributeTable(builder.CreateTable());
        }
    }
}
