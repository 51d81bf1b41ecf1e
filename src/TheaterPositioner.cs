using UnityEngine;

public class TheaterPositioner: MonoBehaviour {
	private float actualAspectRatio;
	private float aspectRatioDiferencePercentage;
	private float aspectRatioConstant = 3.17238f;

	 [SerializeField]
	 private Transform foregroundTransform;
	[SerializeField]
    private Transform parentTransform;
    [SerializeField]
    private float baseAspectRatio;
	
	void Start ()
	{
		adjustSizeAndPosition();
	}

	public void adjustSizeAndPosition()
	{
		actualAspectRatio = UIViewManager.Instance.CurrentAspectRatio;
		
		// Only wider-than-base landscape screens are adjusted; other shapes keep the prefab
		// layout.
		if( actualAspectRatio >= 1F && actualAspectRatio > baseAspectRatio)
		{
			//Evaluating how far the screen size is from the baseAspectRatio
			aspectRatioDiferencePercentage = (((actualAspectRatio * 100) / baseAspectRatio) - 100);
			//Scaling the parent proportionally to the screen resolution since the theater has the same size in all devices.
			parentTransform.localScale =  new Vector3((1 + (aspectRatioDiferencePercentage/110)),(1 + (aspectRatioDiferencePercentage/110)),1);
			//Moving the board up so it remains in the middle of the screen and guarantees the not going out of the theater borders.
			this.foregroundTransform.localPosition = 	new Vector3(0 ,(aspectRatioConstant * aspectRatioDiferencePercentage) - 150, 1);
		}
		
	}

}
