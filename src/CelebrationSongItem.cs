/*
 * A celebration item that also shows a band name and a song name.
 */
using UnityEngine;

public class CelebrationSongItem : CelebrationItem
{
    public UILabel bandName;
	public UILabel songName;
	
	public void UpdateUI(string bandName, string songName)
	{
		this.bandName.text = bandName;
		this.songName.text = songName;
	}
}
