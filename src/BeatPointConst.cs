/*
 * Read-only beat-point colours: red by default, a pink-magenta for combos.
 */
using UnityEngine;

public static class BeatPointConst{
	public static readonly Color defaultColor = Color.red;
	public static readonly Color comboColor = new Color(1,0,216f/255f);
}
