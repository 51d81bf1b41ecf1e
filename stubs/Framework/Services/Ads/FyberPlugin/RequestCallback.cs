// Stand-in for the Fyber ads SDK (FyberPlugin): the answer to an ad request.
namespace FyberPlugin
{
	public interface RequestCallback : Callback
	{
		void OnAdAvailable(Ad ad);

		void OnAdNotAvailable(AdFormat adFormat);
	}
}
