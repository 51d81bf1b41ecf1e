// Stand-in for the Fyber ads SDK (FyberPlugin): the OfferWall request; no such ad is shown, so none is available.
namespace FyberPlugin
{
	public class OfferWallRequester : Requester<OfferWallRequester>
	{
		public static OfferWallRequester Create()
		{
			return new OfferWallRequester();
		}

		public override void Request()
		{
			AnswerNotAvailable(AdFormat.OFFER_WALL);
		}
	}
}
