/*
 * Drives a filled Image and a text label as a progress bar; SetColor stores the tint that
 * SetProgress reapplies on each update.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    [SerializeField]
    private Image m_img;

    [SerializeField]
    private TextMeshProUGUI m_text;

    private Color m_highColor = Color.white;

    [SerializeField]
    private Color m_lowColor = Color.white;

    public void SetText(string s)
    {
        // Skips the assignment when the text is unchanged.
        if(s != m_text.text)
        {
            m_text.text = s;
        }
    } 

    public void SetProgress(float v)
    {
        m_img.fillAmount = v;
        m_img.color = m_highColor;
    }

    public void SetColor(Color c)
    {
        m_highColor = c;
        m_img.color = m_highColor;
    }
}
