using System.Windows;

namespace C1.WPF.C1Chart.Design
{
	/// <summary>
	/// Interaction logic for DesignerResources.xaml
	/// </summary>
	public partial class DesignerResources : ResourceDictionary
	{
		public DesignerResources()
		{
			try {
				// Load errors are swallowed; a failed load leaves the dictionary without
				// ThemeEditorTemplate.
				this.InitializeComponent();
			} catch { }
		}
	}
}
