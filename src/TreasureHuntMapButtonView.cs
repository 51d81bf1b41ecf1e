/*
 * Keeps the treasure-hunt button's time label current every frame.
 */
using VelviNia.FeatureManager;
using UnityEngine;

public class TreasureHuntMapButtonView : MapButtonView
{
	private void Update()
	{
		this.timeLeftLabel.text = FeatureManager.GetFeatureHandler<TreasureHuntManager>().GetTimeLeftAsText();
	}
}
