/*
 * Lays out the gameplay backdrop and plays a sky-darkening effect on loss. ViewLoad initializes
 * the hosted theater with the level session, then lays out. ScreenSizeChanged reparents the
 * theater and shows either the portrait or landscape objects, chosen by the current aspect ratio.
 * LoseAnimation runs DarkenSky on a fiber, which ViewWillDisappear terminates.
 */
using Fibers;
using System.Collections;
using VelviNia.Foundation;
using UnityEngine;

public class GameBackgroundView : UIView
{
  [SerializeField]
  private UIInstantiator theater;

  [SerializeField]
  private UITextureQuad darkSky;

  [SerializeField]
  private Color darkCloudsTintColor;

  [SerializeField]
  private GameObject cloudsPivot;

  [SerializeField]
  private ParticleSystem cloudsA;

  [SerializeField]
  private ParticleSystem cloudsB;

  [SerializeField]
  private ParticleSystem cloudsC;

  [Header("Portrait")]
  [SerializeField]
  private GameObject portrait;

  [SerializeField]
  private Transform portraitPivot;

  [SerializeField]
  private Transform theaterPortraitPivot;

  [Header("Landscape")]
  [SerializeField]
  private GameObject landscape;

  [SerializeField]
  private Transform landscapePivot;

  [SerializeField]
  private Transform theaterLandscapePivot;

  private Texture2D backgroundTexture;

  private Texture2D foregroundTexture;

  /// <summary>
  /// Runs only DarkenSky and is terminated when the view disappears.
  /// </summary>
  private readonly Fiber darkSkyFiber = new Fiber();

  public Transform PortraitPivot => portraitPivot;

  public Transform LandscapePivot => landscapePivot;

  public GameplayTheater Theater => theater.GetInstance<GameplayTheater>();

  public GameObject Clouds => cloudsPivot;

  protected override void ViewWillAppear()
  {
    ScreenSizeChanged();
    // The sky starts fully transparent each time the view appears.
    darkSky.Alpha = 0f;
  }

  protected override void ViewLoad(object[] parameters)
  {
    Theater.Initialize(ManagerRepository.Get<LevelSession>());
    ScreenSizeChanged();
  }

  protected override void ScreenSizeChanged()
  {
    float currentAspectRatio = UIViewManager.Instance.CurrentAspectRatio;
    theater.transform.SetParent((currentAspectRatio >= 1.0) ? theaterPortraitPivot : theaterLandscapePivot, worldPositionStays: false);
    // With worldPositionStays false the local position carries over unchanged, so z is pinned to
    // -10 under either pivot.
    theater.transform.localPosition = new Vector3(theater.transform.localPosition.x, theater.transform.localPosition.y, -10f);
    portrait.SetActive(currentAspectRatio >= 1.0);
    landscape.SetActive(currentAspectRatio < 1.0);
    if (currentAspectRatio < 1.0)
    {
      theater.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
      // Below an aspect ratio of 1, a ratio of 0.9 gives 1.1; a ratio of 0.75 gives 1.25, which is
      // clamped to 1.22.
      float landscapeScale = Mathf.Clamp(1f + (1f - currentAspectRatio), 1f, 1.22f);
      landscape.transform.localScale = new Vector3(landscapeScale, landscapeScale, 1f);
      // Shifts the landscape up as it grows: a scale of 1.1 gives y = 20, and a scale of 1 gives
      // 0.
      landscape.transform.localPosition = new Vector3(landscape.transform.localPosition.x, 200f * landscapeScale - 200f, landscape.transform.localPosition.z);
    }
    else
    {
      // In portrait, sizing and placement are left to the TheaterPositioner component, which must
      // be on the theater object.
      theater.gameObject.GetComponent<TheaterPositioner>().adjustSizeAndPosition();
    }
  }

  protected override void ViewWillDisappear()
  {
    darkSkyFiber.Terminate();
  }

  public void LoseAnimation()
  {
    darkSkyFiber.Start(DarkenSky());
  }

  public IEnumerator DarkenSky()
  {
    darkSky.gameObject.SetActive(true);
    darkSky.Alpha = 0f;
    ParticleSystem.MainModule mainA = cloudsA.main;
    ParticleSystem.MainModule mainB = cloudsB.main;
    ParticleSystem.MainModule mainC = cloudsC.main;
    // Each of the three cloud systems is capped at 50 particles.
    mainA.maxParticles = mainC.maxParticles = mainB.maxParticles = 50;
    ParticleSystem.ColorOverLifetimeModule colorModuleA = cloudsA.colorOverLifetime;
    ParticleSystem.ColorOverLifetimeModule colorModuleB = cloudsB.colorOverLifetime;
    ParticleSystem.ColorOverLifetimeModule colorModuleC = cloudsC.colorOverLifetime;
    // Registers handling for when the fiber exits, setting the sky to full alpha and the clouds to
    // the full dark tint.
    yield return new Fiber.OnExit(() =>
    {
      darkSky.Alpha = 1f;
      colorModuleC.color = colorModuleB.color = colorModuleA.color = darkCloudsTintColor;
    });
    // The same factor f sets the sky alpha and blends the cloud tint from white toward the dark
    // color, so at f = 0.5 the tint is halfway.
    yield return FiberAnimation.Animate(0.8f, f =>
    {
      darkSky.Alpha = f;
      colorModuleC.color = colorModuleB.color = colorModuleA.color = Color.Lerp(Color.white, darkCloudsTintColor, f);
    });
  }
}
