using System;

/// <summary>
/// One request for a clip: the callbacks handed to ZENMETROResourceManager.LoadClipResAsyn, any of
/// which may be null, and the trigger reported with the ClipRequest events.
/// </summary>
public class LoadAction
{
    public Action<float> onProgress;
    public Action onSuccess;
    public Action<string> onFailed;
    public string trigger;
}
