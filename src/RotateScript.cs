using UnityEngine;

/// <summary>
/// Rotates the game object at the given angle per second.
/// </summary>
/// <remarks>
/// Useful for rotating spinning coin.
/// </remarks>
public class RotateScript : MonoBehaviour
{
    public float xDegreesPerSecond = 1.0f;
    public float yDegreesPerSecond;
    public float zDegreesPerSecond;

    public bool localSpace;

    void Update()
    {
        float timeFactor = Time.deltaTime;
        // Scaled by frame time, so the values are degrees per second. In local space q is applied
        // on the right, turning about the object's own axes; otherwise on the left, about the
        // world axes.
        Quaternion q = Quaternion.Euler(xDegreesPerSecond * timeFactor, yDegreesPerSecond * timeFactor, zDegreesPerSecond * timeFactor);

        if (localSpace)
        {
            transform.localRotation = transform.localRotation * q;
        }
        else
        {
            transform.rotation = q * transform.rotation;
        }
    }
}
