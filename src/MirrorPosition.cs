/*
 * Reflects the target's position across the plane x = xpoint every frame.
 */
using UnityEngine;

public class MirrorPosition : MonoBehaviour {
	
	public float xpoint;
	public Transform target;
	
	void LateUpdate()
	{
		var vec = target.position;
		vec.x = xpoint + (xpoint - vec.x);
		transform.position = vec;
	}
	
}
