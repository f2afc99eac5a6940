/*
 * A list element for jobs. The sell-all hooks get empty bodies, the name comes from GetName, and
 * each update adds a spaced-out post line and relabels the sell button with the quit text.
 */
using TMPro;
using UnityEngine;

public class JobElement : EntityElement
{
    [SerializeField] protected TextMeshProUGUI m_levelName;
    [SerializeField] protected string m_quitTextID = "quit";

    protected override void SellAllButtonClick()
    {

    }

    protected override void SetSellAllButton(Entity i)
    {

    }

    public virtual void SetLevelName(string s)
    {
        if (s != string.Empty)
        {
            s = LanguageController.GetStringByID("post") + ": " + s;
            // A space follows every character, so "X: AB" becomes "X :   A B "; an empty name
            // leaves the old text in place.
            m_levelName.text = System.Text.RegularExpressions.Regex.Replace(s.ToUpper(), "(.{1})", "$1 ");
        }
    }

    protected override string GenerateName(Entity i)
    {
        return GetName(i);
    }

    public override void UpdateElement()
    {
        base.UpdateElement();
        SetLevelName(GetLevelName(CurrentEntity));
        m_sellButtonText.text = LanguageController.GetStringByID(m_quitTextID).ToUpper();
    }
}
