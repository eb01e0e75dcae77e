/*
 * Speech bubble that types its text one character every textShowSpeed seconds and erases it one
 * character every textHideSpeed seconds before hiding itself. Show and Hide each stop whichever
 * coroutine is stored in _textCoroutine, so typing and erasing do not overlap. Init blanks the
 * text and hides the bubble without animation.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class Speech : MonoBehaviour
{
    [SerializeField] private TMP_Text dialogueText;

    [SerializeField] private float textShowSpeed = 0.02f;
    [SerializeField] private float textHideSpeed = 0.01f;

    private Coroutine _textCoroutine;
    private string _currentFullText;

    public void Show(SpeechData data)
    {
        // Activated first because a coroutine cannot be started on an inactive object.
        gameObject.SetActive(true);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ペタッ");
        _currentFullText = data.GetText;
        if (_textCoroutine != null)
        {
            StopCoroutine(_textCoroutine);
        }
        _textCoroutine = StartCoroutine(TypeText(_currentFullText));
    }

    public void Hide()
    {
        if (_textCoroutine != null)
        {
            StopCoroutine(_textCoroutine);
        }
        _textCoroutine = StartCoroutine(RemoveText());
    }

    public void Init()
    {
        dialogueText.text = "";
        _textCoroutine = null;
        gameObject.SetActive(false);
    }

    private IEnumerator TypeText(string targetText)
    {
        dialogueText.text = "";
        
        foreach (char letter in targetText.ToCharArray())
        {
            // Appends one character per step; a 50-character line takes about 1 second at 0.02 s.
            dialogueText.text += letter;
            yield return new WaitForSeconds(textShowSpeed);
        }

        _textCoroutine = null;
    }

    private IEnumerator RemoveText()
    {
        string currentText = dialogueText.text;
        
        while (currentText.Length > 0)
        {
            // Erases from whatever is currently shown, so hiding mid-typing removes only the typed
            // part.
            currentText = currentText.Substring(0, currentText.Length - 1);
            dialogueText.text = currentText;
            yield return new WaitForSeconds(textHideSpeed);
        }

        gameObject.SetActive(false);
        _textCoroutine = null;
    }
}
