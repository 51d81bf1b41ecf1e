using System.Collections.Generic;

/// <summary>
/// The screen-dimming overlay of tutorials, kept per named layer with the holes cut over the
/// objects the player should look at. Nothing is drawn.
/// </summary>
public class MaskOverlay
{
	private static MaskOverlay instance;

	private readonly Dictionary<string, List<MaskOverlayCutout>> cutouts = new Dictionary<string, List<MaskOverlayCutout>>();
	private readonly HashSet<string> enabledLayers = new HashSet<string>();

	public static MaskOverlay Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new MaskOverlay();
			}
			return instance;
		}
	}

	/// <summary>
	/// Draw depth (layer) of the overlay.
	/// </summary>
	public int Depth { get; set; }

	public void Enable(string layer)
	{
		enabledLayers.Add(layer);
	}

	public void Disable(string layer)
	{
		enabledLayers.Remove(layer);
	}

	public MaskOverlayCutout AddCutout(string layer)
	{
		List<MaskOverlayCutout> list;
		if (!cutouts.TryGetValue(layer, out list))
		{
			list = new List<MaskOverlayCutout>();
			cutouts.Add(layer, list);
		}
		MaskOverlayCutout cutout = new MaskOverlayCutout();
		list.Add(cutout);
		return cutout;
	}

	public void RemoveAllCutoutsFromLayer(string layer)
	{
		cutouts.Remove(layer);
	}

	public void Clear()
	{
		cutouts.Clear();
		enabledLayers.Clear();
	}
}
