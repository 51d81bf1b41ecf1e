/*
 * Empty view type, giving the spinner view its own type.
 */
using UnityEngine;

public class CrossPromotionSpinnerView : UIView
{
}
