using UnityEngine;

public class ParamCube : MonoBehaviour
{
    public int _band;
    public float _startScale;
    public float _maxScale;
    public bool _uesBuffer;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (_uesBuffer)
        {

            // Only y changes. A band of 0.5, _maxScale 10 and _startScale 1 give a height of 6.
            // _band must index the arrays.
            transform.localScale = new Vector3(transform.localScale.x, (AudioQuan._bandBuffer[_band] * _maxScale) + _startScale, transform.localScale.z);
        }
        if (!_uesBuffer)
        {
            transform.localScale = new Vector3(transform.localScale.x, (AudioQuan._audioBand[_band] * _maxScale) + _startScale, transform.localScale.z);
        }
    }
}
