/*
 * Seeds a chart just placed in the designer. If it has no Data or empty Data, it assigns
 * design-time sample data through the model and enlarges the chart to at least 200 by 150. It then
 * adds a legend docked right.
 */
using System.Windows;
using Microsoft.Windows.Design.Model;
using System.Windows.Controls;

namespace C1.WPF.C1Chart.VisualStudio.Design
{
	public class C1ChartInitializer : DefaultInitializer
	{
		public override void InitializeDefaults(ModelItem item)
		{
			var contextItem = item.View as C1Chart;

			if (contextItem != null)
			{
				if (contextItem.Data == null || contextItem.Data.Children.Count == 0)
				{
					var prop = item.Properties["Data"];
					var data = new ChartData();
					data.CreateDesignTimeData();
					prop.SetValue(data);

					if (contextItem.Width < 200)
						contextItem.Width = 200;

					if (contextItem.Height < 150)
						contextItem.Height = 150;
				}
			}

			// The legend is added whether or not the chart already had data.
			if (contextItem != null)
			{
				var legend = new C1ChartLegend();
				DockPanel.SetDock(legend, Dock.Right);

				var childrenProp = item.Properties["Children"];
				childrenProp.Collection.Add(legend);
			}
		}
	}
}
