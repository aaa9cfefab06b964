/*
 * Sets world Z rotation from a curve sampled at game time times speed, keeping the X and Y
 * captured in Awake.
 */
using UnityEngine;

public class RotationCurveAnim : MonoBehaviour {

		public AnimationCurve zPath;
		public float speed = 1f;
		Vector3 euler;

		void Awake()
		{
			euler = transform.eulerAngles;
		}
        void Update()
        {
            float angle = zPath.Evaluate(Time.time * speed);
            if (angle != euler.z)
            {
                euler.z = angle;
                transform.eulerAngles = euler;
            }
        }
}
