/*
 * Caches the Image on this object and that image's material on wake; its two public methods have
 * empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;

public class FaderMask : MonoBehaviour
{
    private Image m_mask;
    private Material m_mat;
    private void Awake()
    {
        m_mask = GetComponent<Image>();
        m_mat = m_mask.material;
    }
    public void SetMask(RectTransform r)
    {
    }
    public void DisableMask()
    {
    }
}
