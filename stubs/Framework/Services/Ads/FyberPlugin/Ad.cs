// Stand-in for the Fyber ads SDK (FyberPlugin): a loaded ad. Only rewarded videos ever load; starting one shows nothing and reports it watched to its end.
namespace FyberPlugin
{
	public class Ad
	{
		private AdCallback callback;

		public Ad(AdFormat adFormat)
		{
			AdFormat = adFormat;
		}

		public AdFormat AdFormat { get; private set; }

		public Ad WithCallback(AdCallback adCallback)
		{
			callback = adCallback;
			return this;
		}

		/// <summary>
		/// Started and finished at once: a video closes as watched ("CLOSE_FINISHED").
		/// </summary>
		public virtual void Start()
		{
			if (callback == null)
			{
				return;
			}
			callback.OnAdStarted(this);
			callback.OnAdFinished(new AdResult(AdFormat, AdFormat == AdFormat.VIDEO ? "CLOSE_FINISHED" : "CLOSE_ABORTED", AdStatus.OK));
		}
	}
}
