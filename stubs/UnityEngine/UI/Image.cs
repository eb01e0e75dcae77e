// Stand-in for UnityEngine.UI's Image: a Graphic showing a sprite, with a fill amount (kept in 0..1).
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        // The size would follow the sprite's pixel size; there is no layout here.
        public void SetNativeSize() { }
    }
}
