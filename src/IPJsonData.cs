using System;

/// <summary>
/// The IP lookup reply that IPTool reads: the two-letter country code.
/// </summary>
[Serializable]
public class IPJsonData
{
    public string countryCode;
}
