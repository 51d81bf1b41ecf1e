using System;
using System.Collections.Generic;
using UnityEngine;
using VelviNia.RuntimeTools;

/// <summary>
/// The hub of the maker's other games: one icon per active cross-promotion, with a badge for games
/// not clicked yet. Tapping an icon hands its promotion to IconClicked.
/// </summary>
public class SynetroHubView : UIView
{
	public Transform iconRoot;
	public UILabel iconsLabel;

	private readonly List<CrossPromotionEntryConfig> icons = new List<CrossPromotionEntryConfig>();
	private readonly List<bool> badges = new List<bool>();

	public Action<CrossPromotionEntryConfig, AdGroupContext> IconClicked { get; set; }

	public void ClearIcons()
	{
		icons.Clear();
		badges.Clear();
		UpdateLabel();
	}

	public void CreateIcon(CrossPromotionEntryConfig entry, IconResource iconResource, bool showBadge)
	{
		icons.Add(entry);
		badges.Add(showBadge);
		UpdateLabel();
	}

	/// <summary>
	/// The hub opens from the hub button's position when one is given.
	/// </summary>
	public void StartAnimation(Vector3? buttonLocation)
	{
		if (buttonLocation.HasValue)
		{
			iconRoot.position = buttonLocation.Value;
		}
		UpdateLabel();
	}

	private void UpdateLabel()
	{
		List<string> names = new List<string>();
		for (int i = 0; i < icons.Count; i++)
		{
			names.Add(badges[i] ? icons[i].ID + " (new)" : icons[i].ID);
		}
		iconsLabel.text = string.Join(", ", names.ToArray());
	}

	/// <summary>
	/// An icon's button carries its index as payload.
	/// </summary>
	private void HubIconClicked(UIEvent e)
	{
		int index = e.payload is int ? (int)e.payload : 0;
		if (index < 0 || index >= icons.Count || IconClicked == null)
		{
			return;
		}
		badges[index] = false;
		IconClicked(icons[index], (AdGroupContext)"Hub");
	}

	private void CloseClicked(UIEvent e)
	{
		Close(0);
	}
}
