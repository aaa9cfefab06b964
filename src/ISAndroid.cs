/*
 * Deactivates its own GameObject on the first frame, so it stays hidden.
 */
using UnityEngine;

public class ISAndroid : MonoBehaviour
{
	 
	private void Start()
	{
		base.gameObject.SetActive(false);
	}
}
