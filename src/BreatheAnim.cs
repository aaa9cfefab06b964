/*
 * Pulses the sprite's scale between minSize and maxSize along a sine wave and tints it from
 * colorCurve.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BreatheAnim : MonoBehaviour
{
    SpriteRenderer sr;
    public float speed;
    public float minSize;
    public float maxSize;
    public Gradient colorCurve;
    // Use this for initialization
    void Start ()
    {
        sr = GetComponent<SpriteRenderer>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        float sinResult = Mathf.Sin(Time.time * speed);
        float scale = Mathf.Lerp(minSize, maxSize, sinResult * 0.5f + 0.5f);
        // The colour stays at the gradient's start while the sine is positive, and it reaches the
        // gradient's end at sine -1.
        sr.color = colorCurve.Evaluate(sinResult > 0 ? 0 : -sinResult);
        transform.localScale = new Vector3(scale, scale, 1);
	}
}
