using System;

/// <summary>
/// The timestamp reply that NetTime reads: data.t is milliseconds since 1970.
/// </summary>
[Serializable]
public class TaoBaoData
{
    public Data data;

    [Serializable]
    public class Data
    {
        public string t;
    }
}
