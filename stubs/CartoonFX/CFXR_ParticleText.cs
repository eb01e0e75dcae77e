// Stand-in for Cartoon FX Remaster's CFXR_ParticleText: a particle effect that shows a short text (damage and combo
// numbers); here it only keeps the text.
using UnityEngine;

namespace CartoonFX
{
    public class CFXR_ParticleText : MonoBehaviour
    {
        [SerializeField] private string text;

        public string Text => text;

        public void UpdateText(string newText)
        {
            text = newText;
        }
    }
}
