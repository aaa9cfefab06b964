/*
 * Looks up audio clips by name, first in a runtime dictionary filled by AddClip and then by linear
 * search through the serialized list; GetClip returns null when neither holds the name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ClipAssets")]
public class ClipAssets : ScriptableObject
{
    public List<AudioClip> list = new List<AudioClip>();
    /// <summary>
    /// Not saved with the asset; it holds only clips added at runtime.
    /// </summary>
    [NonSerialized]
    Dictionary<string, AudioClip> netClipDict = new Dictionary<string, AudioClip>();

    public void AddClip(string clipName, AudioClip clip)
    {
        // Dictionary.Add throws when the name was already added.
        netClipDict.Add(clipName, clip);
    }

    public bool HasClip(string clipName)
    {
        if (!netClipDict.ContainsKey(clipName))
        {
            foreach (var item in list)
            {
                if (item.name == clipName)
                {
                    return true;
                }
            }

            return false;
        }

        return true;
    }

    public AudioClip  GetClip(string clipName)
    {
        AudioClip clip = null;

        if (!netClipDict.TryGetValue(clipName, out clip))
        {
            foreach (var item in list)
            {
                if (item.name == clipName)
                {
                    clip = item;
                    break;
                }
            }
        }


        return clip;
    }
}
