/// <summary>
/// Why a clip was asked for. A clip's LoadActionGroup holds one LoadAction per mode.
/// </summary>
public enum LoadActionMode
{
    None,       // preload, no callbacks
    StageLoad,  // entering a stage; CancelLoad removes it
    TryListen,  // menu preview
    Task,       // the "CreateLoadClipTask" event
}
