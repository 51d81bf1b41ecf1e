// Stand-in for the Fyber ads SDK (FyberPlugin): an ad request; it is answered at once.
namespace FyberPlugin
{
	public abstract class Requester<TRequester> where TRequester : Requester<TRequester>
	{
		protected RequestCallback Callback { get; private set; }

		public TRequester WithCallback(RequestCallback callback)
		{
			Callback = callback;
			return (TRequester)this;
		}

		public abstract void Request();

		/// <summary>
		/// No ad of this format is to be had.
		/// </summary>
		protected void AnswerNotAvailable(AdFormat adFormat)
		{
			if (Callback != null)
			{
				Callback.OnAdNotAvailable(adFormat);
			}
		}
	}
}
