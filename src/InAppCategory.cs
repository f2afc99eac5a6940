/*
 * Declares a Category subtype that adds no members or behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;
using LS3ServerLib;
using Debug = UnityEngine.Debug;

public class InAppCategory : Category
{
    public InAppCategory()
    {
    }
}
