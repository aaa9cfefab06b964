using UnityEngine;

public class FrameAnimation : MonoBehaviour
{
    public Sprite[] framesSprites;
    private SpriteRenderer mRender; //Used to change frame.
    private int frameIndex; //used to store the frame index.

    // Use this for initialization
    void Start()
    {
        // Needs a SpriteRenderer on the same object.
        mRender = gameObject.GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        //Get frame index using Time.frameCount.
        frameIndex = Time.frameCount % framesSprites.Length;
        //change sprite frame.
        mRender.sprite = framesSprites[frameIndex];
    }
}
