/*
 * Draws two fixed-position IMGUI buttons on every OnGUI call and runs Android interop when one is
 * pressed, showing any exception's message in Texts instead of letting it propagate.
 */
using UnityEngine;
using UnityEngine.UI;
public class tec : MonoBehaviour
{
    public Text Texts;

    void OnGUI()
    {
        //添加快捷方式
        if (GUI.Button(new Rect(150, 150, 450, 275), "创建快捷方式"))
        {
            try
            {
                string title = SimpleLocalization.Instance.GetTextFixArabic("30 Diamonds reward is ready!");
                string sub = SimpleLocalization.Instance.GetTextFixArabic("Tap to claim now.");
                AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                int type = 25;//通知编号，最好不要交叉
                AndroidJavaObject currentActivity = Player.GetStatic<AndroidJavaObject>("currentActivity");//找到自身activity和应用的Context上下文
            }
            catch (System.Exception e)
            {
                // On failure only the message text is kept; the stack trace is dropped.
                Texts.text = e.Message;
            }
        }

        if (GUI.Button(new Rect(0, 0, 450, 275), "test"))
        {
            try
            {
                // Gets the current activity from UnityPlayer and calls its Java method te with no
                // arguments.
                AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = Player.GetStatic<AndroidJavaObject>("currentActivity");//找到自身activity和应用的Context上下文
                currentActivity.Call("te");
            }
            catch (System.Exception e)
            {
                Texts.text = e.Message;
            }
        }
    }
}
