using C1.WPF.C1DataGrid;
using Xunit;

namespace C1.Tests
{
	public class LicensingTests
	{
		// No key is valid here: a run-time check ends unlicensed, and without a prompt (show is
		// false) the caller is told to show the message itself.
		[Fact]
		public void RunTimeCheckWithoutKeyIsUnlicensedAndAsksForTheMessage()
		{
			LicenseResult result = LicenseValidator.GetLicenseAndPrompt(typeof(C1BindingSource), null, false);
			Assert.False(result.IsLicensed);
			Assert.False(result.IsExpired);
			Assert.True(result.IsMessageShown);
		}
	}
}
