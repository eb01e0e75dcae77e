// Stand-in for TextMesh Pro's TMP_Text: the base of text Graphics; it only keeps its text (the start's screen prints it).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }
    }
}
