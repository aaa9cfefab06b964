using UnityEngine;
[RequireComponent(typeof(ParticleSystem))]
public class PasystemManger : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Hidden whenever the store panel is active at start; the check runs once, not per frame.
        if(Facade.Instance.StorePanelActive())
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }
}
