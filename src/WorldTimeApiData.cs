using System;

/// <summary>
/// The world time reply that NetTime reads: local date and time with its UTC offset
/// ("2019-05-06T10:20:30.123456+08:00") and the offset alone ("+08:00").
/// </summary>
[Serializable]
public class WorldTimeApiData
{
    public string datetime;
    public string utc_offset;
}
