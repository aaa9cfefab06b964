/*
 * Asset that holds a list of points and can be created from the asset menu.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName ="MusicLineData")]
public class MusicLineData : ScriptableObject {

    public List<Vector3> points;
}
