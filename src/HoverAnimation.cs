/*
 * Bobs the object vertically along a sine of time since level load, replacing its local y every
 * frame.
 */
using UnityEngine;

public class HoverAnimation : MonoBehaviour
{
    public float amplitude = 10f;
    public float frequency = 10f;

    void Update()
    {
        transform.localPosition =  new Vector3(transform.localPosition.x, Mathf.Sin(Time.timeSinceLevelLoad * frequency) * amplitude, transform.localPosition.z);
    }
}
