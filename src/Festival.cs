/*
 * Declares the Festival enum, whose only value is Christmas.
 */
using UnityEngine;

public enum Festival
{
    Christmas,
}
