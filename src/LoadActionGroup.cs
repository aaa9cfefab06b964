/*
 * Holds one load action per load mode, keyed by LoadActionMode.
 */
using Firebase.Storage;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class LoadActionGroup
{
    public Dictionary<LoadActionMode, LoadAction> loadActionDict = new Dictionary<LoadActionMode, LoadAction>();
}
