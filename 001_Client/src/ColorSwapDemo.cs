using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Recolours a palette sprite: its swap table holds the colour that replaces each palette index
/// (SwapIndex), and a hit flashes it.
/// </summary>
public class ColorSwapDemo : MonoBehaviour
{
    public float HitEffectSeconds = 0.1f;

    private Color[] m_SwapTable;

    /// <summary>
    /// True while a hit flashes the sprite.
    /// </summary>
    public bool HitEffect { get; private set; }

    /// <summary>
    /// A fresh table: every palette index shows the sprite's own colour.
    /// </summary>
    public void InitColorSwapTex()
    {
        m_SwapTable = new Color[256];
    }

    /// <summary>
    /// The colour that replaces the palette index; alpha 0 for none.
    /// </summary>
    public Color GetSwapColor(SwapIndex index)
    {
        return m_SwapTable == null ? default(Color) : m_SwapTable[(int)index];
    }

    /// <summary>
    /// A team's primary, secondary and tertiary colours.
    /// </summary>
    public void SwapColors(List<Color> colors)
    {
        SwapColors(colors, new List<SwapIndex> { SwapIndex.Primary, SwapIndex.Secondary, SwapIndex.Tertiary });
    }

    public void SwapColors(List<Color> colors, List<SwapIndex> indexes)
    {
        if (m_SwapTable == null)
            InitColorSwapTex();
        for (int i = 0; i < colors.Count && i < indexes.Count; i++)
            m_SwapTable[(int)indexes[i]] = colors[i];
    }

    public void StartHitEffect()
    {
        StartCoroutine(HitEffectCo());
    }

    private IEnumerator HitEffectCo()
    {
        HitEffect = true;
        yield return new WaitForSeconds(HitEffectSeconds);
        HitEffect = false;
    }
}
