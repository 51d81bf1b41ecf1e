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
        // Scaled by frame time, so the values are degrees per second. q is applied on the right,
        // so it turns about the object's own axes.
        Quaternion q = Quaternion.Euler(xDegreesPerSecond * timeFactor, yDegreesPerSecond * timeFactor, zDegreesPerSecond * timeFactor);

        if (localSpace)
        {
            transform.localRotation = transform.localRotation * q;
        }
        else
        {
            transform.rotation = transform.rotation * q;
        }
    }
}
