// Stand-in for the Fyber ads SDK (FyberPlugin): a failed request.
namespace FyberPlugin
{
	public class RequestError
	{
		public RequestError(string description)
		{
			Description = description;
		}

		public string Description { get; private set; }
	}
}
