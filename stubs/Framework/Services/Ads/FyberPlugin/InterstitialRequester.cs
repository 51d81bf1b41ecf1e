// Stand-in for the Fyber ads SDK (FyberPlugin): the Interstitial request; no such ad is shown, so none is available.
namespace FyberPlugin
{
	public class InterstitialRequester : Requester<InterstitialRequester>
	{
		public static InterstitialRequester Create()
		{
			return new InterstitialRequester();
		}

		public override void Request()
		{
			AnswerNotAvailable(AdFormat.INTERSTITIAL);
		}
	}
}
