/*
 * Asset with a list of color sets and a tap background sprite, in the Data shape that
 * StageController.OnStageColorChange takes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "StageColorConfig")]
public class StageColorConfig : ScriptableObject
{
    [Serializable]
    public struct Data
    {
        public Color background;
        public Color light;
        public Color lineComboPointColor;
        public Color lineNormalPointColor;
        public Sprite NowTapBG;
        
    }
    public List<Data> dataList;
}
