/*
 * Asset holding URL scheme strings and a list of promotion URL schemes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrossPromotionSchemeDatabase : ScriptableObject
{
	public string gameUrlSchemeLocal;

	public string gameUrlSchemeInhouse;

	public string gameUrlSchemeStore;

	public List<string> crossPromotionUrlSchemes = new List<string>();
}
