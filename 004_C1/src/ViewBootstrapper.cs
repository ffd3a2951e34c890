/*
 * Checks a view type's license and, on the first Loaded event of any view, records usage once,
 * shared across all views.
 */
using System;
using System.Windows;
using System.ComponentModel;

internal static class ViewBootstrapper
{
	static private bool usageRecorded;

	internal static LicenseResult CreateLoadedView(Type viewType, FrameworkElement view)
	{
		LicenseResult result = LicenseValidator.GetLicenseAndPrompt(viewType, view, false);
		// A licensed result marks usage as already recorded, so the Loaded handlers below skip
		// RecordUsage.
		usageRecorded |= result.IsLicensed;
		view.Loaded += delegate
		{
			if (!usageRecorded)
			{
				usageRecorded = true;
				bool isInDesignMode = DesignerProperties.GetIsInDesignMode(view);
				LicenseValidator.RecordUsage(viewType, result, isInDesignMode);
			}
		};
		return result;
	}
}
