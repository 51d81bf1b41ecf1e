/*
 * Moves road elements across one lane between two pivot transforms. Each frame, Update asks
 * whether another element may enter, borrows one from the owning RoadSegment and places it at the
 * start pivot. It then moves every element on the lane along x until its safe point passes the
 * finish pivot, when the element is handed back to the segment and dropped from the list.
 * Initialize must run first, because spawning returns early without a segment. All elements on the
 * lane share currentDirection, and startPoint and finishPoint are rewritten on each spawn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Garlevan.RoadSegments
{
    public class RoadPath : MonoBehaviour
    {
        public enum PathDirection
        {
            Both,
            RightToLeft,
            LeftToRight
        }

        [SerializeField]
        private Transform rightPivot;
        [SerializeField]
        private Transform leftPivot;
        [SerializeField]
        private bool allowMultipleElements = true;
        [SerializeField]
        private float speed = 5f;
        [SerializeField]
        private PathDirection direction;
        [Instantiator.SerializeProperty]
        public PathDirection Direction { get { return direction; } set { direction = value; } }

        private List<RoadElement> currentRoadElements = new List<RoadElement>();

        /// <summary>
        /// The most recent spawn: its safe point gates the next spawn, and it is not picked twice
        /// in a row when the segment lists more than one identifier.
        /// </summary>
        private RoadElement lastElement;
        private Transform startPoint;
        private Transform finishPoint;
        private PathDirection currentDirection;
        /// <summary>
        /// Seconds left before the next spawn. It only counts down inside GetRandomElement, that
        /// is, while ShouldSpawnAnother allows a spawn.
        /// </summary>
        private float delayToSpawn;

        private RoadSegment roadSegment;

        private void OnEnable()
        {
            this.lastElement = null;
            this.currentRoadElements.Clear();
            this.delayToSpawn = 0;
            // With Both, the direction is chosen in SetDirectionAndPath when a spawn finds the lane empty.
            if (this.direction != PathDirection.Both)
            {
                this.currentDirection = this.direction;
            }
        }

        public void Initialize(RoadSegment roadSegment)
        {
            this.roadSegment = roadSegment;
        }

        private void Update()
        {
            if (this.ShouldSpawnAnother())
            {
                this.GetRandomElement();
            }

            // Walks backwards so removing the element at i does not shift the ones still to be
            // visited.
            for (int i = this.currentRoadElements.Count - 1; i >= 0; i--)
            {
                RoadElement roadElement = this.currentRoadElements[i];
                this.UpdateElementPosition(roadElement);
                if (this.PointReached(roadElement))
                {
                    this.roadSegment.OnRoadElementCompletedPath(roadElement);
                    this.currentRoadElements.Remove(roadElement);
                }
            }
        }

        private bool ShouldSpawnAnother()
        {
            // With multiple elements disabled, the lane carries one element at a time.
            if (this.currentRoadElements.Count > 0 && !this.allowMultipleElements)
            {
                return false;
            }

            if (this.IsSafeToSpawn())
            {
                return true;
            }

            return false;
        }

        private bool IsSafeToSpawn()
        {
            if (this.lastElement == null)
            {
                return true;
            }

            float elementPosition = this.lastElement.SafePoint.position.x;
            float startPosition = this.startPoint.position.x;

            // The last element must have passed the start pivot in the travel direction; && binds
            // tighter than ||, so each direction pairs with its own comparison. For example,
            // travelling left to right with the start at x = -10, a safe point at -12 blocks the
            // spawn and one at -9 allows it.
            if (this.currentDirection == PathDirection.LeftToRight && elementPosition >= startPosition || this.currentDirection == PathDirection.RightToLeft && elementPosition <= startPosition)
            {
                return true;
            }

            return false;
        }

        private void UpdateElementPosition(RoadElement roadElement)
        {
            // Speed is applied as a displacement per frame in local units, with no Time.deltaTime
            // factor.
            roadElement.transform.localPosition += this.currentDirection == PathDirection.LeftToRight ? Vector3.right * roadElement.CurrentSpeed : Vector3.left * roadElement.CurrentSpeed;
        }

        private bool PointReached(RoadElement roadElement)
        {
            float elementPosition = roadElement.SafePoint.position.x;
            float finishPosition = this.finishPoint.position.x;

            // Mirrors IsSafeToSpawn but compares against the finish pivot, so an element ends once
            // its safe point crosses it.
            return this.currentDirection == PathDirection.LeftToRight && elementPosition >= finishPosition || this.currentDirection == PathDirection.RightToLeft && elementPosition <= finishPosition;
        }

        private void GetRandomElement()
        {
            if (this.roadSegment == null)
            {
                return;
            }

            if (this.delayToSpawn > 0f)
            {
                this.delayToSpawn -= Time.deltaTime;
                return;
            }
            RoadElement element = this.roadSegment.GetRoadElement(this.currentDirection);

            // A repeat of lastElement is refused only when ElementsCount, the number of listed
            // identifiers, is above one. With an empty list and EnableAll, the same element may
            // come back.
            if (element == null || this.roadSegment.ElementsCount > 1 && element == this.lastElement)
            {
                return;
            }

            this.SetElementSpeed(element);
            // The element joins the list before SetDirectionAndPath, so a Count of 1 there means
            // it is alone on the lane.
            this.currentRoadElements.Add(element);
            this.lastElement = element;
            this.SetDirectionAndPath(element);
            element.gameObject.SetActive(true);
            // When several elements may share the lane, the next spawn waits a random 1.5 to 2.5
            // seconds. Single-element lanes only wait for the lane to empty.
            this.delayToSpawn = this.allowMultipleElements ? Random.Range(1.5f, 2.5f) : 0;

        }

        private void SetDirectionAndPath(RoadElement roadElement)
        {
            // The lane shares one direction, so it only turns while nothing else is on it.
            if (this.direction == PathDirection.Both && this.currentRoadElements.Count == 1)
            {
                // An even split: values up to 50 of 0 to 100 go left to right. Until this first
                // runs on a Both lane, currentDirection is still Both.
                this.currentDirection = Random.Range(0f, 100f) <= 50f ? PathDirection.LeftToRight : PathDirection.RightToLeft;
            }

            Vector3 currentScale = roadElement.transform.localScale;
            // A positive x scale is flipped when travelling left to right, and a negative one when
            // travelling right to left. Only elements allowed in both directions are mirrored.
            if (currentScale.x < 0 && this.currentDirection == PathDirection.RightToLeft || currentScale.x > 0 && this.currentDirection == PathDirection.LeftToRight)
            {
                if(roadElement.AllowedDirection == PathDirection.Both)
                {
                    roadElement.transform.localScale = new Vector3(currentScale.x * -1f, currentScale.y, currentScale.z);
                }
            }

            if (this.currentDirection == PathDirection.RightToLeft)
            {
                roadElement.transform.position = this.rightPivot.position;
                this.startPoint = this.rightPivot;
                this.finishPoint = this.leftPivot;
            }
            else
            {
                roadElement.transform.position = this.leftPivot.position;
                this.startPoint = this.leftPivot;
                this.finishPoint = this.rightPivot;
            }
        }

        private void SetElementSpeed(RoadElement roadElement)
        {
            // A CustomSpeed above zero overrides the lane speed; 0 falls back to speed, which
            // defaults to 5.
            roadElement.CurrentSpeed = roadElement.CustomSpeed > 0f ? roadElement.CustomSpeed : this.speed;
        }
    }
}
