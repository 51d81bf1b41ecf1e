public class CurrencySystemManager
{
	/// <summary>
	/// Turns on the currency system
	/// </summary>
	public bool UseCurrencySystem
	{
		get
		{
			// Always true, so the currency system is on in every build.
			return true;                        
		}
	}
}
