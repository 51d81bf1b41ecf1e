/*
 * Per-object settings for something that travels along a RoadPath: a speed override, the
 * directions it may go and the point used for position checks. RoadPath writes CurrentSpeed each
 * time it spawns the element.
 */
using UnityEngine;

namespace Garlevan.RoadSegments
{
    public class RoadElement : MonoBehaviour
    {
        [HideInInspector]
        public string Identifier;

        [SerializeField]
        private float customSpeed;

        [SerializeField]
        private Transform safePoint;
        [SerializeField]
        private RoadPath.PathDirection allowedDirection;

        [SerializeField]
        private bool generic;

        public bool Generic { get { return generic; } }
        public float CustomSpeed { get { return customSpeed; } }
        public Transform SafePoint { get { return safePoint; } }
        public RoadPath.PathDirection AllowedDirection { get { return allowedDirection; } }
        public float CurrentSpeed { get; set; }

        private void OnEnable()
        {
            if (safePoint == null)
            {
                // Without an assigned safe point the element's own transform is used, so
                // RoadPath's position checks always have a point to read.
                safePoint = this.transform;
            }
        }
    }
}
