/*
 * Pulses a widget's colour between colorA and colorB along a sine of real time, with a random
 * phase picked on each enable so that copies drift apart. power bends the 0 to 1 blend; above 1 it
 * stays near colorA longer.
 */
using UnityEngine;

public class MapGlow : MonoBehaviour
{
    public UIWidget gfx;
    private UIWidget widget;
    private float phase;
    public Color[] colorPool;
    public float minSpeed = 0.1f;
    public float maxSpeed = 0.5f;
    public float speed = 1f;

    public float power = 1f;

    public Color colorA = Color.white;
    public Color colorB = new Color(1f, 1f, 1f, 0f);

    void OnEnable()
    {
        phase = Random.value*Mathf.PI*2f;
        widget = GetComponent<UIWidget>();
    }
    
    

    void Update()
    {
        if (widget == null) return;
        
        float multiplier = Mathf.Sin((phase + Time.realtimeSinceStartup * Mathf.PI * 2) * speed) * 0.5f + 0.5f;
        multiplier = Mathf.Pow(multiplier, power);
        
        widget.Color = Color.Lerp(colorA, colorB, multiplier);
    }

}
