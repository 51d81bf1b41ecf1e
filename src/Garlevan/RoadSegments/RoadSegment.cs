/*
 * Owns a pool of RoadElement children and the RoadPath lanes beneath it. On enable it collects
 * both, hides every element and hands itself to each path. Paths then borrow inactive elements
 * through GetRoadElement and return them through OnRoadElementCompletedPath, which only
 * deactivates them. An element's active state is what marks it as in use, so one element cannot
 * run on two lanes at once. Which elements may appear follows EnableAll, the Generic flag and the
 * ';'-separated identifier list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Garlevan.RoadSegments
{
    public class RoadSegment : MonoBehaviour
    {
        public const char ID_DELIMITER = ';';

        /// <summary>
        /// Defaults to true, so the identifier list only matters once this is set false.
        /// </summary>
        private bool enableAll = true;
        private string enabledElementsIdentifiers = string.Empty;

        private List<RoadElement> roadElements = new List<RoadElement>();
        private List<RoadPath> paths = new List<RoadPath>();

        [Instantiator.SerializeProperty]
        public bool EnableAll { get { return enableAll; } set { enableAll = value; } }

        [Instantiator.SerializeProperty]
        public string EnabledElementsIdentifiers { get { return enabledElementsIdentifiers; } set { enabledElementsIdentifiers = value; } }

        public int ElementsCount
        {
            get
            {
                List<string> elementIdentifiers = new List<string>();
                // Counts non-empty trimmed entries, duplicates included: "a; ;b;" gives 2, and an
                // empty string gives 0.
                string[] elements = EnabledElementsIdentifiers.Split(ID_DELIMITER);
                for (int i = 0; i < elements.Length; i++)
                {
                    if (elements[i].Trim() != string.Empty)
                    {
                        elementIdentifiers.Add(elements[i].Trim());
                    }
                }
                return elementIdentifiers.Count;
            }
        }

        private void OnEnable()
        {
            // true includes inactive children, which is needed here because pooled elements stay
            // inactive until spawned.
            this.roadElements.AddRange(this.transform.GetComponentsInChildren<RoadElement>(true));
            for (int i = 0; i < this.roadElements.Count; i++)
            {
                RoadElement roadElement = this.roadElements[i];
                roadElement.gameObject.SetActive(false);
            }

            this.paths.AddRange(this.transform.GetComponentsInChildren<RoadPath>(true));
            for (int i = 0; i < this.paths.Count; i++)
            {
                this.paths[i].Initialize(this);
            }
        }

        private void OnDisable()
        {
            // Cleared so the next OnEnable does not append the same children a second time.
            this.roadElements.Clear();
            this.paths.Clear();
        }

        private bool CanShowElementInSegment(RoadElement roadElement)
        {
            if (this.EnableAll)
            {
                return true;
            }
            // Generic elements pass regardless of the identifier list.
            if (roadElement.Generic)
            {
                return true;
            }
            List<string> elementIdentifiers = new List<string>();
            string[] elements = this.EnabledElementsIdentifiers.Split(ID_DELIMITER);
            for (int i = 0; i < elements.Length; i++)
            {
                if (elements[i].Trim() != string.Empty)
                {
                    elementIdentifiers.Add(elements[i].Trim());
                }
            }

            // An exact, case-sensitive match against the trimmed entries; Identifier itself is not
            // trimmed.
            return elementIdentifiers.Contains(roadElement.Identifier);
        }

        public RoadElement GetRoadElement(RoadPath.PathDirection pathDirection)
        {
            if (this.roadElements == null || this.roadElements.Count == 0)
            {
                return null;
            }
            // A copy is shuffled so the stored order is untouched. The loop returns the first
            // element from the end that passes every check, or null if none does.
            List<RoadElement> shuffleList = new List<RoadElement>(this.roadElements);
            shuffleList.Shuffle();

            for (int i = shuffleList.Count - 1; i >= 0; i--)
            {
                RoadElement element = shuffleList[i];
                if (!this.CanShowElementInSegment(element))
                {
                    continue;
                }
                // Active elements are already on a lane.
                if (element.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (!this.IsElementAllowedForDirection(element, pathDirection))
                {
                    continue;
                }
                return element;
            }

            return null;
        }

        private bool IsElementAllowedForDirection(RoadElement element, RoadPath.PathDirection pathDirection)
        {
            // When a lane asks with Both, as a Both lane does before it has picked a direction,
            // only elements whose AllowedDirection is Both match.
            if (element.AllowedDirection == pathDirection)
            {
                return true;
            }
            else if (element.AllowedDirection == RoadPath.PathDirection.Both)
            {
                return true;
            }
            return false;
        }

        public void OnRoadElementCompletedPath(RoadElement roadElement)
        {
            // Deactivating returns the element to the pool that GetRoadElement draws from.
            roadElement.gameObject.SetActive(false);
        }
    }
}
