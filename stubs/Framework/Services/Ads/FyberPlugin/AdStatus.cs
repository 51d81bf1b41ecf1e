// Stand-in for the Fyber ads SDK (FyberPlugin): how a shown ad ended.
namespace FyberPlugin
{
	public enum AdStatus
	{
		OK,
		Error
	}
}
