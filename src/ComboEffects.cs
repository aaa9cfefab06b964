/*
 * Shows a localised praise sprite for combos of 5 or more and, from 10 up, a particle burst tinted
 * by the next stage colour. Initialize seeds the tier keys, OnLanguageChange loads their sprites,
 * and Show picks the tier and replays the animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComboEffects : LocalizationComponent
{
    private Animator anim = null;
    private SpriteRenderer sr = null;
    public ParticleSystem[] ps = null;

    private ParticleSystem playingPs = null;

    public Color[] colors;
    private int hash = -1;

    public Dictionary<int, Sprite> spriteDict = new Dictionary<int, Sprite>();

    protected override void Initialize()
    {
        // Seeds the tier keys with null sprites until OnLanguageChange loads them; Add throws if
        // this runs twice.
        spriteDict.Add(5, null);
        spriteDict.Add(10, null);
        spriteDict.Add(15, null);
        spriteDict.Add(20, null);
        spriteDict.Add(30, null);

        sr = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();
        hash = Animator.StringToHash("ComboEffectsAnim");
    }

    public bool Show(int combo, Vector3 pos, Quaternion rotation)
    {
        if(combo < 5)
        {
            return false;
        }
        else
        {
            // The tiers are 5–9 sprite only, 10–14 ps[1], 15–19 ps[2], 20–29 ps[3], and 30 and up
            // ps[4]. For example, combo 17 shows the 15 sprite with ps[2]. ps[0] is never used, so
            // ps needs at least five entries.
            if(combo < 10)
            {
                sr.sprite = spriteDict[5];
                playingPs = null;
            }
            else if(combo < 15)
            {
                sr.sprite = spriteDict[10];
                playingPs = ps[1];
            }
            else if(combo < 20)
            {
                sr.sprite = spriteDict[15];
                playingPs = ps[2];
            }
            else if(combo < 30)
            {
                sr.sprite = spriteDict[20];
                playingPs = ps[3];
            }
            else
            {
                sr.sprite = spriteDict[30];
                playingPs = ps[4];
            }

            if (playingPs != null)
            {
                // The system is stopped first so that Play below starts a new burst instead of
                // continuing the running one.
                if (playingPs.isPlaying)
                {
                    playingPs.Stop();
                }

                StageManager sm = StageManager.Instance;
                // The colour changes only when a StageManager exists and its index fits in colors;
                // otherwise the previous start colour is kept.
                if (sm != null && sm.nextStageColorIndex < colors.Length)
                {
                    ParticleSystem.MainModule main = playingPs.main;
                    main.startColor = colors[sm.nextStageColorIndex];
                }
                playingPs.Play();
            }
        }
        anim.Play(hash, 0, 0.01f);
        return true;
    }

    /// <summary>
    /// Reloads all five tier sprites by name; the language argument is not read.
    /// </summary>
    protected override void OnLanguageChange(SystemLanguage language)
    {
        spriteDict[5] = SimpleLocalization.Instance.GetSpriteByName("Nice");
        spriteDict[10] = SimpleLocalization.Instance.GetSpriteByName("Great");
        spriteDict[15] = SimpleLocalization.Instance.GetSpriteByName("Bravo");
        spriteDict[20] = SimpleLocalization.Instance.GetSpriteByName("Amazing");
        spriteDict[30] = SimpleLocalization.Instance.GetSpriteByName("Unbelievable");
    }
}
