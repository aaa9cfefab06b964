/*
 * Holds no code; its RequireComponent attribute makes Unity add a StageManager alongside it.
 */
using UnityEngine;

[RequireComponent(typeof(StageManager))]
public class Stage2Xml : MonoBehaviour
{
}
