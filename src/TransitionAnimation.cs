/*
 * Provides one lazily created transition overlay that slides a cloud layer across the screen and
 * back. AnimateIn moves the clouds in from the left on layer 30 and then raises OnTransitionIn.
 * TransitionToView runs AnimateIn, resyncs features, closes all views and opens the requested one.
 * AnimateOut slides the clouds off to the right and, by default, deactivates the overlay.
 * IsRunning blocks overlapping in-animations and is reset only by Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VelviNia.FeatureManager;
using VelviNia.FeatureManager.Interfaces;
using UnityEngine;

public class TransitionAnimation : MonoBehaviour
{
	[SerializeField]
	private Transform clouds;
	[SerializeField]
	private Camera transitionCam;
	private const string PREFAB_PATH = "TransitionAnimation/TransitionAnimation";
	private const int LAYER = 30;
	private static List<Transform> elementsToAttach = new List<Transform>();
	private static TransitionAnimation instance;
	private readonly Fibers.Fiber transitionFiber = new Fibers.Fiber();
	/// <summary>
	/// Loaded from the prefab path on first use and kept inactive until an in-animation activates
	/// it.
	/// </summary>
	public static TransitionAnimation Instance
	{
		get
		{
			if (TransitionAnimation.instance == null)
			{
				TransitionAnimation.instance = (UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH, typeof(TransitionAnimation))) as TransitionAnimation);
				TransitionAnimation.instance.name = "TransitionAnimation";
				TransitionAnimation.instance.transform.position = Vector3.zero;
				TransitionAnimation.instance.gameObject.SetActive(false);
			}
			return TransitionAnimation.instance;
		}
	}
	public Camera TransitionCam
	{
		get
		{
			return this.transitionCam;
		}
	}
	public bool IsRunning
	{
		get;
		private set;
	}
	public event Action OnTransitionIn;

	public static IEnumerator AnimateIn(List<Transform> objectsToAttach = null)
	{
		if (objectsToAttach != null)
		{
			TransitionAnimation.AttachElements(objectsToAttach);
		}
		yield return TransitionAnimation.Instance.AnimateInInternal();
	}

	/// <summary>
	/// Returns at once while a transition is running. Otherwise it matches the transition camera's
	/// orthographic size to the top view's camera so the clouds cover the same area.
	/// </summary>
	private IEnumerator AnimateInInternal()
	{
		if (this.IsRunning)
		{
			yield break;
		}
		this.IsRunning = true;
		base.gameObject.SetActive(true);
		UIView currentView = UIViewManager.Instance.TopLayer.View;
		UIViewLayer layer = UIViewManager.Instance.GetViewLayerWithView(currentView);
		this.transitionCam.transform.SetParent(TransitionAnimation.Instance.transform.root, false);
		this.transitionCam.orthographicSize = layer.ViewCamera.orthographicSize;
		yield return this.AnimateCloudsIn();
	}

	/// <summary>
	/// Ignored while the fiber is still busy, so repeated calls do not stack up transitions.
	/// </summary>
	public static void TransitionToView<T>(params object[] initialParameters) where T : UIView
	{
		if (TransitionAnimation.Instance.transitionFiber.IsTerminated)
		{
			TransitionAnimation.Instance.transitionFiber.Start(TransitionAnimation.Instance.TransitionToViewCr<T>(initialParameters));
		}
	}

	private IEnumerator TransitionToViewCr<T>(params object[] initialParameters) where T : UIView
	{
		yield return TransitionAnimation.AnimateIn(null);
		this.SyncFeatures();
		UIViewManager.Instance.CloseAll(new UIView[0]);
		UIViewManager.UIViewState state = UIViewManager.Instance.ShowView<T>(initialParameters);
		// Polls every 0.1 s until the new view exists and is active and enabled. Until then the
		// fiber stays busy, so further TransitionToView calls are ignored.
		while (state.View == null || !state.View.isActiveAndEnabled)
		{
			yield return FiberHelper.Wait(0.1f, FiberHelper.WaitFlag.None);
		}
	}

	private void SyncFeatures()
	{
		foreach (IFeatureTypeHandler handler in FeatureManager.Instance.FeatureHandlers)
		{
			handler.FadeToBlack();
		}
		FeatureManager.Instance.UpdateFeatureLists(null);
		FeatureManager.StabilizedTime.SyncTime(FeatureManager.Instance);
	}

	/// <summary>
	/// Walks backward so RemoveAt skips nothing. Null entries are removed from the caller's own
	/// list, and the rest are reparented to the overlay root, keeping their world positions, and
	/// moved to layer 30.
	/// </summary>
	private static void AttachElements(List<Transform> objectsToAttach)
	{
		for (int i = objectsToAttach.Count - 1; i >= 0; i--)
		{
			Transform element = objectsToAttach[i];
			if (element == null)
			{
				objectsToAttach.RemoveAt(i);
			}
			else
			{
				element.SetParent(TransitionAnimation.Instance.transform.root, true);
				element.gameObject.SetLayerRecursively(LAYER);
			}
		}
		TransitionAnimation.elementsToAttach.AddRange(objectsToAttach);
	}

	public static IEnumerator AnimateOut(bool clearOnFinish = true)
	{
		if (TransitionAnimation.Instance == null)
		{
			yield break;
		}
		yield return TransitionAnimation.Instance.AnimateCloudsOut();
		if (clearOnFinish)
		{
			TransitionAnimation.Clear();
		}
	}

	public static void Clear()
	{
		if (TransitionAnimation.Instance != null)
		{
			TransitionAnimation.Instance.gameObject.SetActive(false);
			TransitionAnimation.Instance.IsRunning = false;
		}
		TransitionAnimation.elementsToAttach.Clear();
	}

	private IEnumerator AnimateCloudsIn()
	{
		this.clouds.gameObject.SetActive(true);
		this.clouds.gameObject.SetLayerRecursively(LAYER);
		// Slides from Screen.width + 1000 units left of centre to centre over 0.3 s; on a
		// 1080-wide screen the clouds start at x = -2080.
		yield return FiberAnimation.MoveLocalTransform(this.clouds, Vector3.left * (Screen.width + 1000), Vector3.zero, Database.Curves.easeIn, 0.3f);
		if (this.OnTransitionIn != null)
		{
			this.OnTransitionIn();
		}
	}

	private IEnumerator AnimateCloudsOut()
	{
		// Clouds that are already inactive skip the slide and are only deactivated.
		if (this.clouds.gameObject.activeSelf)
		{
			Vector3 startPosition = this.clouds.localPosition;
			Vector3 endPosition = this.clouds.localPosition + Vector3.right * (Screen.width + 1000);
			this.clouds.localPosition = endPosition;
			yield return FiberAnimation.MoveLocalTransform(this.clouds, startPosition, endPosition, Database.Curves.easeOut, 0.3f);
		}
		this.clouds.gameObject.SetActive(false);
	}
}
