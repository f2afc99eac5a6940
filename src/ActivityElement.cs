/*
 * Adapts the entity element for activities: sell-all just hides its own button, and the sell
 * button reads the localized leave text in capitals.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ActivityElement : EntityElement {
    protected override void SellAllButtonClick() {
        m_sellAllButton.gameObject.SetActive(false);
    }

    protected override void SetSellButton(Entity i) {
        base.SetSellButton(i);
        m_sellButtonText.text = string.Format("{0}", LanguageController.GetStringByID("leave").ToUpper());
    }
}
