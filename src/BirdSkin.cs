/*
 * Shows a smile sprite for smileTime seconds whenever this object's SkinPerfect event fires; Start
 * registers the handler and OnDestroy removes it.
 */
using System;
using UnityEngine;

public class BirdSkin : MonoBehaviour
{
    public SpriteRenderer smileSR;
    public float smileTime;
    private float startTime;

    void Start()
    {      
        EventHandler.RegisterEvent(gameObject, "SkinPerfect", OnPerfect);
    }

    private void OnDestroy()
    {
        EventHandler.UnregisterEvent(gameObject, "SkinPerfect", OnPerfect);
    }

    void Update()
    {
        // Hides the smile once it has been shown longer than smileTime.
        if (smileSR.enabled && Time.time - startTime > smileTime)
        {
            smileSR.enabled = false;
        }
    }

    void OnPerfect()
    {
        startTime = Time.time;
        smileSR.enabled = true;
    }

}
