/*
 * Pops up a side message from a SideMessageData and hides it two real-time seconds later. A newer
 * Show cancels the pending hide, so each message gets its full two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SideMessageUI : SingletonMonoBehaviour<SideMessageUI>
{
    /// <summary>
    /// アイコン
    /// </summary>
    [SerializeField]
    private Image image;

    /// <summary>
    /// 全体のオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject obj;

    /// <summary>
    /// メッセージ
    /// </summary>
    [SerializeField]
    private TMP_Text message;

    /// <summary>
    /// コルーチン
    /// </summary>
    private Coroutine coroutine;

    /// <summary>
    /// 表示更新
    /// </summary>
    /// <param name="sideMessageData">SideMessageData</param>
    public void Show(SideMessageData sideMessageData)
    {

        image.sprite = sideMessageData.icon;
        message.text = sideMessageData.GetMessage;
        if(sideMessageData.seName != "")
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(sideMessageData.seName);
        }

        // 表示更新
        obj.SetActive(false);
        obj.SetActive(true);

        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }

        coroutine = StartCoroutine(WaitCor());
    }

    /// <summary>
    /// 戻るコルーチン
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitCor()
    {
        // This is a real-time wait, so the message still hides while a shop has timeScale at 0.
        yield return new WaitForSecondsRealtime(2f);
        obj.SetActive(false);
    }

}
