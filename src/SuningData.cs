using System;

/// <summary>
/// The system time reply that NetTime reads: sysTime1 is "yyyyMMddHHmmss".
/// </summary>
[Serializable]
public class SuningData
{
    public string sysTime1;
}
