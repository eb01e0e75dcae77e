/*
 * Shows a message by writing the text, then replaying the Show animation.
 */
using UnityEngine;
using TMPro;

public class MessageManager : SingletonMonoBehaviour<MessageManager>
{
    [SerializeField] private Animator anime;
    [SerializeField] private TextMeshProUGUI textMeshProUGUI;


    public void SetMessage(string st)
    {
        textMeshProUGUI.text = st;
        // Normalized time 0 restarts the clip from its first frame.
        anime.Play("Show",0,0);
    }
}
