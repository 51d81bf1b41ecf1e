// Stands in for the level screens' prefabs (GameView, GameBackgroundView), which are not in the files: the parts of them the screens read as set up in the editor.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds and registers the prefabs of the level screens: an empty prefab each (as the engine
/// makes one) plus what the real prefabs hold and the screens rely on. GameView: the portrait
/// score bar made through an instantiator, the landscape score bar carrying the ScoreBar itself,
/// and the two booster buttons (bomb, extra moves) for each orientation. GameBackgroundView: the
/// theater's positioner.
/// </summary>
public static class LevelViewPrefabs
{
	private static GameView gameView;
	private static GameBackgroundView backgroundView;

	/// <summary>
	/// Registers the prefabs with the view manager unless live ones are registered already.
	/// </summary>
	public static void EnsureRegistered()
	{
		if (gameView == null)
		{
			gameView = CreateGameView();
			UIViewManager.Instance.AddOrReplaceView(gameView);
		}
		if (backgroundView == null)
		{
			backgroundView = CreateBackgroundView();
			UIViewManager.Instance.AddOrReplaceView(backgroundView);
		}
	}

	/// <summary>
	/// An inactive holder, so that the prefabs are never awoken, as a prefab asset is not.
	/// </summary>
	private static Transform Holder()
	{
		var holder = new GameObject("LevelViewPrefabs");
		holder.SetActive(false);
		return holder.transform;
	}

	private static GameView CreateGameView()
	{
		GameView view = UnityEngine.Prefab.Create<GameView>("GameView", Holder());
		view.gameObject.SetActive(false);

		if (view.scoreBarPortrait.GetComponent<UIInstantiator>() == null)
		{
			view.scoreBarPortrait.AddComponent<UIInstantiator>();
		}
		if (view.scoreBarLandscape.GetComponent<ScoreBar>() == null)
		{
			GameObject old = view.scoreBarLandscape;
			var landscapeBar = (ScoreBar)UnityEngine.Prefab.Create(typeof(ScoreBar), old.name, old.transform.parent);
			view.scoreBarLandscape = landscapeBar.gameObject;
			Object.Destroy(old);
		}
		AddBoosterButtons(view.boosterButtons, view.bottomBarPortrait.transform, "BoosterButton");
		AddBoosterButtons(view.boosterButtonsLandscape, view.bottomBarLandscape.transform, "BoosterButtonLandscape");
		return view;
	}

	private static void AddBoosterButtons(List<UIInstantiator> buttons, Transform parent, string name)
	{
		while (buttons.Count < 2)
		{
			var button = (UIInstantiator)UnityEngine.Prefab.Create(typeof(UIInstantiator), name + buttons.Count, parent);
			button.gameObject.SetActive(true);
			buttons.Add(button);
		}
	}

	private static GameBackgroundView CreateBackgroundView()
	{
		GameBackgroundView view = UnityEngine.Prefab.Create<GameBackgroundView>("GameBackgroundView", Holder());
		view.gameObject.SetActive(false);
		foreach (UIInstantiator instantiator in view.GetComponentsInChildren<UIInstantiator>(true))
		{
			if (instantiator.name == "theater" && instantiator.GetComponent<TheaterPositioner>() == null)
			{
				// The editor's values: the theater scales itself and moves its foreground on screens
				// taller than 16:9.
				var positioner = instantiator.gameObject.AddComponent<TheaterPositioner>();
				var foreground = new GameObject("Foreground");
				foreground.transform.SetParent(instantiator.transform, false);
				SetSerializedField(positioner, "parentTransform", instantiator.transform);
				SetSerializedField(positioner, "foregroundTransform", foreground.transform);
				SetSerializedField(positioner, "baseAspectRatio", 16f / 9f);
			}
		}
		return view;
	}

	/// <summary>
	/// Sets a serialized field the way the editor stores a prefab's values.
	/// </summary>
	private static void SetSerializedField(object target, string fieldName, object value)
	{
		var field = target.GetType().GetField(fieldName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
		field.SetValue(target, value);
	}
}
