/*
 * Runs one sub-panel of a settings menu. On Start it takes the parent's first child as the panel
 * to return to and hides it. If this object has children, it hooks the Close/Close button to
 * CloseThis, which shows that panel again and hides this one. An object named "Language" also
 * gathers its option rows into toggles. ChanggeLanguages then sets the select and normal sprites
 * on those rows, and close copies the chosen label into NowLanguage. Start must run before
 * CloseThis or close, since it assigns parents.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InformationManager : MonoBehaviour
{
    string Tips;
    /// <summary>
    /// Start overwrites any Inspector value with the parent's first child, and that object is what
    /// CloseThis and close reactivate.
    /// </summary>
    public Transform parents;
    Transform AllChooses;
    public Text NowLanguage;
    List<GameObject> buttons = new List<GameObject>();//声明一个变量列表为了存储可选项
    /// <summary>
    /// Filled only by LanguagesManagers, so it stays empty unless this object is named "Language".
    /// </summary>
    List<GameObject> toggles = new List<GameObject>();
   void Start()
    {
        //查找父亲
        parents = transform.parent.GetChild(0);
        //关闭其在上一级打开的信息界面
        transform.parent.GetChild(0).gameObject.SetActive(false);
        //查看是在设置界面中打开的信息界面
        if (transform.childCount>0)
        {
            // GameObject.Find only sees active objects, so the Close/Close button must be active
            // when Start runs, or GetComponent is called on null and throws.
            GameObject.Find("Close/Close").GetComponent<Button>().onClick.AddListener(CloseThis);//添加监听器
        }
        if (name=="Language")
        {
            LanguagesManagers();
        }
    }
    /// <summary>
    /// 语言管理
    /// </summary>
    void LanguagesManagers()
    {
        AllChooses = transform.Find("View");
        // The loop stops at childCount-1, so the last child of View is left out: with children A,
        // B and C, only A and B go into toggles.
        for (int i = 0; i < AllChooses.childCount-1; i++)
        {
            toggles.Add(AllChooses.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// 跳转到服务条款
    /// </summary>
    public void ToPolicy()
    {
        Application.OpenURL("https://docs.example/TOS.html");
    }
    /// <summary>
    /// 跳转到隐私政策
    /// </summary>
    public void ToTerm()
    {
        Application.OpenURL("https://docs.example/PP.html");
    }
    void ChanggeLanguages(bool arg0)
    {
        SystemLanguage _language = SimpleLocalization.Instance.Language;//getLanguage

        for (int i = 0; i < toggles.Count; i++)
        {
            // A row counts as the current language when its label equals the SystemLanguage enum
            // name, for example "English".
            if (toggles[i].transform.Find("Text").GetComponent<Text>().text == _language.ToString())
            {
                toggles[i].transform.Find("Button/Button").GetComponent<Image>().sprite = Facade.Instance.GetSprite("icon_select");
            }
            // The row under the selected UI object gets icon_select. Every other row is set to
            // icon_normal here, even one just marked by the check above, so the selection decides
            // the final sprite.
            if (EventSystem.current.currentSelectedGameObject.transform.parent.name == toggles[i].name)
            {
                EventSystem.current.currentSelectedGameObject.transform.GetChild(0).GetComponent<Image>().sprite = Facade.Instance.GetSprite("icon_select");

            }
            else
            {
                toggles[i].transform.Find("Button/Button").GetComponent<Image>().sprite = Facade.Instance.GetSprite("icon_normal");
            }
   
            
        }
    }
    /// <summary>
    /// 关闭
    /// </summary>
    public void CloseThis()
    {
        // The return panel is shown first, and then this panel deactivates itself.
        parents.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 关闭在语言设置中点击Button关闭
    /// </summary>
    void close()
    {
        // This only acts when the selected object is named "Button". It then copies the Text
        // sibling's label into NowLanguage and returns to the previous panel.
        if (EventSystem.current.currentSelectedGameObject.name == "Button")
        {
            NowLanguage.text = EventSystem.current.currentSelectedGameObject.transform.parent.Find("Text").GetComponent<Text>().text;
            parents.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
    }
    void Update()
    {
    }
}
