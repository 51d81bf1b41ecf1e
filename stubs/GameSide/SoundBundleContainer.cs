// Stand-in for the maker's audio library SoundBundleContainer (written here because it holds the game's MultiTrack): a bundle of extra victory songs.
using System.Collections.Generic;
using UnityEngine;

public class SoundBundleContainer : ScriptableObject
{
    public List<MultiTrack> songList = new List<MultiTrack>();
}
