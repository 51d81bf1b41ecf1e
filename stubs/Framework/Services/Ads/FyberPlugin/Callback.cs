// Stand-in for the Fyber ads SDK (FyberPlugin): the common request-error callback.
namespace FyberPlugin
{
	public interface Callback
	{
		void OnRequestError(RequestError error);
	}
}
