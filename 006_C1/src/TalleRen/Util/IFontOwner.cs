/*
 * A one-method callback contract for an object told when its font changes.
 */
namespace C1.TalleRen.Util
{
	internal interface IFontOwner
	{
		void OnFontChanged();
	}
}
