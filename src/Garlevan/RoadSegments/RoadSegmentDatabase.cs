/*
 * Asset-backed singleton holding the road element identifiers, set in the inspector. The property
 * exposes the stored list itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Garlevan.RoadSegments
{
    [SingletonAssetPath("Assets/[Database]/RoadSegmentDatabase.asset")]
    public class RoadSegmentDatabase : SingletonAsset<RoadSegmentDatabase>
    {
        [SerializeField]
        private List<string> roadElementIdentifiers = new List<string>();

        public List<string> RoadElementIdentifiers { get { return roadElementIdentifiers; } }
    }
}
