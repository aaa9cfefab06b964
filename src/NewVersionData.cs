using System;

/// <summary>
/// The new-version JSON that Facade.CheckVID reads: the latest version, the minimum version still
/// supported, and the update hint in each language the game offers, one field per SystemLanguage
/// name (Facade reads the field of the current language by reflection).
/// </summary>
[Serializable]
public class NewVersionData
{
    public string version;
    public string minversion;

    public string English;
    public string Chinese;
    public string ChineseSimplified;
    public string ChineseTraditional;
    public string Japanese;
    public string Korean;
    public string French;
    public string German;
    public string Spanish;
    public string Portuguese;
    public string Russian;
    public string Italian;
    public string Indonesian;
    public string Thai;
    public string Vietnamese;
    public string Arabic;
}
