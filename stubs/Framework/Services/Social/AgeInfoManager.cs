// Stand-in for the maker's age-gate library (VelviNia.AgeInfo.AgeInfoManager): asks the year of birth through the game's provider (the view logs it), checks it against the settings and keeps an accepted one; after a refusal it asks again once the refusal is closed.
using System;
using System.Collections;

namespace VelviNia.AgeInfo
{
	public class AgeInfoManager
	{
		/// <summary>
		/// What the game supplies: its settings and its screens.
		/// </summary>
		public interface IDataProvider
		{
			AgeInfoConfig Config { get; }

			/// <summary>
			/// Shows the age question; it closes with the year of birth (an int).
			/// </summary>
			UIViewManager.UIViewState ShowAgeInfoView(IDataProvider provider);

			void ShowInvalidAgeView();

			void LogAgeInfo(int year);
		}

		private readonly IDataProvider provider;

		public AgeInfoManager(IDataProvider provider)
		{
			this.provider = provider;
		}

		/// <summary>
		/// The year given (kept in the player prefs), or 0 before one was.
		/// </summary>
		public int YearOfBirth
		{
			get { return UnityEngine.PlayerPrefs.GetInt("AgeInfoYearOfBirth", 0); }
			private set { UnityEngine.PlayerPrefs.SetInt("AgeInfoYearOfBirth", value); UnityEngine.PlayerPrefs.Save(); }
		}

		/// <summary>
		/// When the settings ask for it: shows the question until a year old enough is given; a year
		/// too young shows the refusal and, once it is closed, asks again.
		/// </summary>
		public IEnumerator EnsureAgeGiven()
		{
			AgeInfoConfig config = provider.Config;
			while (config != null && config.Enabled && YearOfBirth == 0)
			{
				UIViewManager.UIViewState viewState = provider.ShowAgeInfoView(provider);
				yield return viewState.WaitForClose();
				int year = viewState.ClosingResult is int ? (int)viewState.ClosingResult : 0;
				if (year > 0 && DateTime.UtcNow.Year - year >= config.MinimumAge)
				{
					YearOfBirth = year;
				}
				else
				{
					// The question comes again once the refusal (the view it opens on top) is closed.
					provider.ShowInvalidAgeView();
					UIView refusal = UIViewManager.Instance.TopView;
					while (refusal != null && !refusal.IsClosing)
					{
						yield return null;
					}
				}
			}
		}
	}
}
