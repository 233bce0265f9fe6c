/*
 * Keeps a sprite hidden until StartGlow shows it at full alpha, then fades it back to zero over
 * half a second through iTween's updates.
 */
using UnityEngine;

public class MXBorderFade : MonoBehaviour
{
    private exSprite m_sprite;

    void Awake()
    {
        m_sprite = GetComponent<exSprite>();
        UpdateAlpha(0f);
    }

    public void StartGlow()
    {
        UpdateAlpha(1f);
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "onupdate", "UpdateAlpha"));
    }

    private void UpdateAlpha(float p_alpha)
    {
        m_sprite.color = new Color(m_sprite.color.r, m_sprite.color.g, m_sprite.color.b, p_alpha);
    }
}
