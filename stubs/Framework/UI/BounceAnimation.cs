// Replacement for the maker's UI toolkit: keeps its object bouncing up and down while active.
using UnityEngine;

public class BounceAnimation : MonoBehaviour
{
    public float height = 20f;
    public float bouncesPerSecond = 1.5f;

    Vector3 origin;

    void OnEnable()
    {
        origin = transform.localPosition;
    }

    void OnDisable()
    {
        transform.localPosition = origin;
    }

    void Update()
    {
        float y = Mathf.Abs(Mathf.Sin(Time.time * bouncesPerSecond * Mathf.PI)) * height;
        transform.localPosition = origin + Vector3.up * y;
    }
}
