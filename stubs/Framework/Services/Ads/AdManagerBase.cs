// Stand-in for the maker's ad manager base (AdManagerBase): ad settings from the configuration's "AdConfig" section, banners and interstitials that never show.
using System;

public class AdManagerBase
{
	/// <summary>
	/// The configuration's "AdConfig" section: one set of ad settings, the active one.
	/// </summary>
	public class AdConfigContainer
	{
		public AdConfigContainer()
		{
			Config = new AdConfig();
		}

		[JsonSerializable("Config")]
		public AdConfig Config { get; set; }
	}

	public class AdConfig
	{
		public AdConfig()
		{
			WatchVideoGetLifeRegenerationSeconds = 1800;
			FreeBoostVideoEnabled = true;
			FreeBoostVideoLevelRequired = 5;
		}

		/// <summary>
		/// Seconds between two videos watched for a life.
		/// </summary>
		[JsonSerializable("WatchVideoGetLifeRegenerationSeconds")]
		public int WatchVideoGetLifeRegenerationSeconds { get; set; }

		/// <summary>
		/// Whether a level start offers a free booster for watching a video.
		/// </summary>
		[JsonSerializable("FreeBoostVideoEnabled")]
		public bool FreeBoostVideoEnabled { get; set; }

		/// <summary>
		/// The human level number from which the free-booster video is offered.
		/// </summary>
		[JsonSerializable("FreeBoostVideoLevelRequired")]
		public int FreeBoostVideoLevelRequired { get; set; }
	}

	/// <summary>
	/// A source of local (house) banners, such as cross promotions; banners never show here.
	/// </summary>
	public interface ILocalBanner
	{
	}

	/// <summary>
	/// The ad settings in force, read from the current configuration on each access.
	/// </summary>
	public AdConfig ActiveConfiguration
	{
		get
		{
			Synetro.ConfigurationManagerBase configurationManager = Synetro.ConfigurationManagerBase.Current;
			AdConfigContainer container = configurationManager != null ? configurationManager.GetConfig<AdConfigContainer>() : null;
			return container != null && container.Config != null ? container.Config : new AdConfig();
		}
	}

	/// <summary>
	/// The game's answer whether ads are off now (a no-ads trial or subscription runs, or the player pays),
	/// handed in where the game starts. Without one, ads show.
	/// </summary>
	public Func<bool> AdsDisabled { get; set; }

	/// <summary>
	/// Asked each time an ad would show.
	/// </summary>
	public bool AreAdsDisabled
	{
		get { return AdsDisabled != null && AdsDisabled(); }
	}

	public void RegisterLocalBannerManager(ILocalBanner localBanner)
	{
	}

	/// <summary>
	/// A purchase went through: the ads on screen are taken away; none is ever on screen here.
	/// </summary>
	public void HandlePurchaseValidated()
	{
	}
}
