/*
 * Displays one leaderboard entry: the owner sets the text fields directly, tints all seven texts
 * with SetColor, toggles the online marker, and shows at most one of three sex icons with SetSex.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnlineScoreRow : MonoBehaviour
{
    public TextMeshProUGUI Number;
    public TextMeshProUGUI Nickname;
    public TextMeshProUGUI Country;
    public TextMeshProUGUI Day;
    public TextMeshProUGUI Money;
    public TextMeshProUGUI JobText;
    public TextMeshProUGUI TotalScore;
    public Image OnlineImage;
    public Image Alien;
    public Image Male;
    public Image Female;

    /// <summary>
    /// Starts with no sex icon visible, since -1 matches none of the cases in SetSex.
    /// </summary>
    void Awake() {
        SetSex(-1);
    }

    public void SetOnline(bool online) {
        OnlineImage.gameObject.SetActive(online);
    }

    public void SetColor(Color c) {
        Number.color = c;
        Nickname.color = c;
        Country.color = c;
        Day.color = c;
        Money.color = c;
        TotalScore.color = c;
        JobText.color = c;
    }

    /// <summary>
    /// 0 shows Alien, 1 Male and 2 Female, and any other value hides all three. The null checks let
    /// a row prefab leave out any of the icons.
    /// </summary>
    public void SetSex(int s) {
        if (Alien != null)
            Alien.gameObject.SetActive(s == 0);
        
        if (Male != null)
            Male.gameObject.SetActive(s == 1);
        
        if (Female != null)
            Female.gameObject.SetActive(s == 2);
    }
}
