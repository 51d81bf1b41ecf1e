// Stand-in for the Fyber ads SDK (FyberPlugin): the rewarded-video request; a video is always available.
namespace FyberPlugin
{
	public class RewardedVideoRequester : Requester<RewardedVideoRequester>
	{
		public static RewardedVideoRequester Create()
		{
			return new RewardedVideoRequester();
		}

		public override void Request()
		{
			if (Callback != null)
			{
				Callback.OnAdAvailable(new Ad(AdFormat.VIDEO));
			}
		}
	}
}
