/*
 * Links a cell editor object to its board; Exists shows or hides it.
 */
using UnityEngine;

public class CellEditor : MonoBehaviour 
{
	public GameBoard owner;
	
	public bool Exists
	{
		get {return gameObject.activeSelf;}
		set {gameObject.SetActive (value);}
	}
}
