/*
 * Declares an empty component class with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class WelcomeBackPanelRecieveButton : MonoBehaviour
{
}
