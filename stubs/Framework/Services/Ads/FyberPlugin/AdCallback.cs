// Stand-in for the Fyber ads SDK (FyberPlugin): the events of a shown ad.
namespace FyberPlugin
{
	public interface AdCallback
	{
		void OnAdStarted(Ad ad);

		void OnAdFinished(AdResult adResult);
	}
}
