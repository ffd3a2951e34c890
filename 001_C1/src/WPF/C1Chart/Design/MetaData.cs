using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using Microsoft.Windows.Design.Model;
using C1.Util.Localization;

namespace C1.WPF.C1Chart.Design
{
/// <summary>
/// Defines extra metadata used by the Visual Studio designer.
/// </summary>
	public class MetaData : IRegisterMetadata
	{
		// Register our metadata
		public void Register()
		{
			AttributeTableBuilder builder = new AttributeTableBuilder();
			// Define the order
			PropertyOrder order = PropertyOrder.Default;

			// Categorize some properties
			builder.AddCustomAttributes(typeof(C1Chart), C1Chart.ThemeProperty, new DesignTimeVisibleAttribute(true),
				new EditorAttribute(typeof(ThemePropertyValueEditor), typeof(PropertyValueEditor)),
				new BrowsableAttribute(true),
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
				CategoryAttribute.Appearance,
				new PropertyOrderAttribute(order = PropertyOrder.CreateBefore(order)));
			
			// Provide restricted actions list
			builder.AddCustomAttributes(typeof(C1Chart), "Actions", new NewItemTypesAttribute(
				new Type[] {typeof(Rotate3DAction), typeof(TranslateAction), typeof(ScaleAction), typeof(ZoomAction) }));

			// set the description on the chart
			builder.AddCustomAttributes(typeof(C1Chart), new DescriptionAttribute(C1Localizer.GetString("Represents VelteNor WPF C1Chart control.")));

			// Hide non-persistent values
			builder.AddCustomAttributes(typeof(PlotElement), new ToolboxBrowsableAttribute(false));
			// Hidden from the toolbox only; both types stay usable in XAML.
			builder.AddCustomAttributes(typeof(Legend), new ToolboxBrowsableAttribute(false));

			// setup internal properties, to be available by code but not available at design time.
			builder.AddCustomAttributes(typeof(C1Chart), DockPanel.LastChildFillProperty,
				new BrowsableAttribute(false));
			builder.AddCustomAttributes(typeof(C1Chart), C1Chart.CustomPaletteProperty,
				new BrowsableAttribute(false));
			builder.AddCustomAttributes(typeof(Axis), Axis.DataPointProperty,
				new BrowsableAttribute(false));
			builder.AddCustomAttributes(typeof(ChartView), ChartView.AttachedToCameraProperty,
				new BrowsableAttribute(false));
			builder.AddCustomAttributes(typeof(PlotElement), PlotElement.LabelAlignmentProperty, new BrowsableAttribute(false));
			builder.AddCustomAttributes(typeof(PlotElement), PlotElement.LabelLineProperty, new BrowsableAttribute(false));
			builder.AddCustomAttributes(typeof(PlotElement), PlotElement.LabelOffsetProperty, new BrowsableAttribute(false));

			// Finish it up by modifying the metadata store.
			MetadataStore.AddAttributeTable(builder.CreateTable());
		}
	}
}
