/*
 * Spins the object around its local Z axis at speed degrees per second, starting from its initial
 * rotation.
 */
using UnityEngine;

public class RotateGlow : MonoBehaviour {

    Vector3 euler;
    public float speed;

    void Start()
    {
        euler = transform.localEulerAngles;
    }
	void Update () {
        euler.z += Time.deltaTime * speed;
        transform.localEulerAngles = euler;
	}
}
