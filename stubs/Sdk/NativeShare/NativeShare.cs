// Stand-in for the NativeShare plugin (global NativeShare): the share sheet is written to the console log.
using UnityEngine;

public class NativeShare
{
    string title = string.Empty;
    string text = string.Empty;

    public NativeShare SetTitle(string title)
    {
        this.title = title;
        return this;
    }

    public NativeShare SetText(string text)
    {
        this.text = text;
        return this;
    }

    public void Share()
    {
        Debug.Log("[NativeShare] Share title=" + title + " text=" + text);
    }
}
