/*
 * Shows one of three roots: the checked root when value is true, otherwise the next root if isNext
 * is set, else the unchecked root.
 */
using UnityEngine;

public class CheckBox : MonoBehaviour
{
	public GameObject checkedRoot;
	public GameObject uncheckedRoot;
	public GameObject nextRoot;

	public void SetChecked(bool value, bool isNext=false)
	{
		checkedRoot.SetActive(value);
		uncheckedRoot.SetActive(!value && !isNext);
		nextRoot.SetActive(!value && isNext);
	}
	
}
