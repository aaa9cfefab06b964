using System;

/// <summary>
/// A reward: what kind and how much (diamonds, energy, revives; hours for the infinite items).
/// </summary>
[Serializable]
public class ItemGetData
{
    public ItemType type;
    public int value;
}

/// <summary>
/// Serialized in missions and panels by number, so new kinds go at the end.
/// </summary>
public enum ItemType
{
    Diamond,
    Energy,
    Revive,
    InfRevive,
    InfHeart,
    RemoveAD
}
