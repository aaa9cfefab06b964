/*
 * A ScriptableObject asset listing the skins, each with a sprite, price value, purchase type and
 * prefabs. Two linear lookups return the first entry whose name or newid matches, or null if none
 * does.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "SkinConfig")]
public class SkinConfig : ScriptableObject
{
    public enum SkinBuyType
    {
        Diamond,
        Free,
        Money
    }

    [System.Serializable]
    public class Data
    {
        public string name;
        public Sprite sprite;
        public int value;
        public SkinBuyType buyType;
        public GameObject pfb;
        public GameObject uiPfb;
        public int newid;
        public int num;
        public Transform transform;
        public bool isnewskin;
    }

    public Data[] dataList;

    void OnEnable()
    {
        for (int i = 0; i < dataList.Length; i++)
        {
            // Each time the asset is enabled, num is overwritten with the entry's array index.
            dataList[i].num = i;
        }
    }

    public Data GetSkinDataByName(string skinname)
    {
        foreach (var data in dataList)
        {
            if (data.name == skinname)
            {
                return data;
            }
        }
        return null;
    }

    public Data GetSkinDateByID(int id)
    {
        foreach (var data in dataList)
        {
            if (data.newid == id)
            {
                return data;
            }
        }
        return null;
    }
}
