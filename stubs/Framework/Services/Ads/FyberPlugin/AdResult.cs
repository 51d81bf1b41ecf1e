// Stand-in for the Fyber ads SDK (FyberPlugin): the outcome of a shown ad ("CLOSE_FINISHED" when a video was watched to its end).
namespace FyberPlugin
{
	public class AdResult
	{
		public AdResult(AdFormat adFormat, string message, AdStatus status)
		{
			AdFormat = adFormat;
			Message = message;
			Status = status;
		}

		public AdFormat AdFormat { get; private set; }

		public string Message { get; private set; }

		public AdStatus Status { get; private set; }
	}
}
