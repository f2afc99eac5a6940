/*
 * Item is an Entity that also records a category string, empty by default, while count and level
 * limits are passed to the Entity base.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

using LS3ServerLib;

public class Item : Entity
{
    public string Category = string.Empty;

    public Item(string id, int maxCount = -1, int maxLevel = 0, bool isVisible = true, string category = "")
        : base(id, maxCount, maxLevel, isVisible)
    { Category = category; }
}
