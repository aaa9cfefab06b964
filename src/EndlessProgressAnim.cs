/*
 * Pulses the Image's alpha between 0.5 and 1.0 along a sine of time, while keeping the image's
 * starting RGB.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class EndlessProgressAnim : MonoBehaviour
{
    public float speed;
    Image image;
    Color color;

    void Start()
    {
        image = GetComponent<Image>();
        color = image.color;
    }

    void Update()
    {
        color.a = .75f + Mathf.Sin(Time.time * speed) * 0.25f;
        image.color = color;
    }
}
