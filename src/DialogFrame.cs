/*
 * Holds references to a dialog's dismiss button and title label.
 */
using UnityEngine;

public class DialogFrame : MonoBehaviour 
{
	public UIButton dismissButton;
	public UILabel title;
}
