// Replacement for the maker's UI toolkit: a named font style asset that labels use.
using UnityEngine;

public class UIFontStyle : ScriptableObject
{
}
