/*
 * One row of a per-country score table; SetColor tints all four of its text fields with the same
 * colour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnlineScoreCountryRow : MonoBehaviour
{
    public TextMeshProUGUI Number;
    public TextMeshProUGUI Country;
    public TextMeshProUGUI Money;
    public TextMeshProUGUI TotalScore;

    public void SetColor (Color c)
    {
        Number.color = c;
        Country.color = c;
        Money.color = c;
        TotalScore.color = c;
    }
}
