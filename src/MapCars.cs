/*
 * Unity component that sends one randomly chosen car at a time between two anchor transforms.
 * OnEnable builds two-node splines in both orders, hides every car at positionA, gives any car
 * with no carDirections entry a Both entry, and picks the first car. Update moves the active car
 * along its spline, and at the last node GetRandomCar swaps in another car.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class MapCars : MonoBehaviour
{
    public enum CarAllowedDirections { Both, LeftToRightOnly, RightToLeftOnly }

    [Serializable]
    public class MapCar {
        public Transform            car;
        public CarAllowedDirections AllowedDirections;
    }

    [SerializeField] private Transform      carsPivot;
    [SerializeField] private List<Transform> cars;
    /// <summary>
    /// OnEnable adds an entry for any car that lacks one, so GetRandomCar's lookup finds an entry
    /// for every car in cars.
    /// </summary>
    [SerializeField] private List<MapCar>   carDirections;
    [SerializeField] private Transform      positionA;
    [SerializeField] private Transform      positionB;
    [SerializeField] private float          speed;
    [SerializeField] private float          offset;
    [SerializeField] private AnimationCurve curve;

    private Spline2 splineRightToLeft;
    private Spline2 splineLeftToRight;
    private Spline2 currentSpline;
    /// <summary>
    /// Curve input, advanced by speed per second and reset to 0 for each new car.
    /// </summary>
    private float   progress;

    private Transform currentCar;
    private Transform previousCar;

    private void OnEnable()
    {
        splineRightToLeft = new Spline2();
        splineRightToLeft.Nodes.Add(positionA.localPosition);
        splineRightToLeft.Nodes.Add(positionB.localPosition);

        splineLeftToRight = new Spline2();
        splineLeftToRight.Nodes.Add(positionB.localPosition);
        splineLeftToRight.Nodes.Add(positionA.localPosition);

        progress = 0.0f;
        currentCar = previousCar = null;

        for (var i = 0; i < cars.Count; i++) {
            var car = cars[i];
            car.localPosition = positionA.localPosition;
            car.gameObject.SetActive(false);

            var direction = carDirections.Find(c => c.car == car);
            if (direction == null) {
                direction = new MapCar { car = car, AllowedDirections = CarAllowedDirections.Both };
                
                carDirections.Add(direction);
            }
        }

        GetRandomCar();
    }

    private void Update()
    {
        if (currentCar == null || !currentCar.gameObject.activeInHierarchy) {
            return;
        }

        // The curve output scales the spline length. With a linear curve, offset 0.1, progress 0.4
        // and length 10, the car sits 5 units along.
        var positionOnSpline = currentSpline.Evaluate(currentSpline.FullLength * curve.Evaluate(progress + offset));

        Vector3 position = new Vector3(positionOnSpline.x, positionOnSpline.y, currentCar.localPosition.z);

        currentCar.localPosition = position;

        progress += Time.deltaTime * speed;

        Vector3 lastPosition =
            new Vector3(currentSpline.Nodes.Last().x, currentSpline.Nodes.Last().y, currentCar.localPosition.z);

        // Unity's Vector3 == allows a tiny tolerance, and the swap happens only once the evaluated
        // point reaches the last node.
        if (currentCar.localPosition == lastPosition) {
            GetRandomCar();
            progress = 0.0f;
        }
    }


    private void GetRandomCar()
    {
        if (currentCar != null) {
            currentCar.gameObject.SetActive(false);
            currentCar.localPosition = positionA.localPosition;
            // Remembered so that the loop below avoids sending the same car twice in a row.
            previousCar = currentCar;
            currentCar = null;
        }

        // With a single car the same car drives again.
        do {
            currentCar = cars.GetRandom();
        }
        while (currentCar == previousCar && cars.Count > 1);

        var direction = carDirections.Find(c => c.car == currentCar);
        if (direction.AllowedDirections == CarAllowedDirections.Both) {
            // Range(0, 100) <= 50 picks each direction about half the time.
            currentSpline = UnityEngine.Random.Range(0.0f, 100.0f) <= 50.0f ? splineLeftToRight : splineRightToLeft;
        }
        else {
            currentSpline = direction.AllowedDirections == CarAllowedDirections.RightToLeftOnly
                ? splineRightToLeft
                : splineLeftToRight;
        }

        // Flips the x scale so that it ends positive on splineRightToLeft and negative on
        // splineLeftToRight. For example, -1 becomes 1 for right-to-left.
        if ((currentCar.localScale.x < 0.0f && currentSpline == splineRightToLeft) ||
            (currentCar.localScale.x > 0.0f && currentSpline == splineLeftToRight)) {
            currentCar.localScale = new Vector3(currentCar.localScale.x * -1.0f, currentCar.localScale.y, currentCar.localScale.z);
        }

        // Every car starts at positionA, even on splineLeftToRight, which begins at positionB. The
        // next Update moves it onto the spline.
        currentCar.localPosition = positionA.localPosition;
        currentCar.gameObject.SetActive(true);
    }
}
