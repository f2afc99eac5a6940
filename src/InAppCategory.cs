using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using Soomla.Store;
using UniRx;
using DG.Tweening;
using GameAnalyticsSDK;
using LS3ServerLib;
using Debug = UnityEngine.Debug;
using uPromise;

public class InAppCategory : Category
{
    public InAppCategory()
    {
    }
}
