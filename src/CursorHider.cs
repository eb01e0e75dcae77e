/*
 * Hides and locks the mouse cursor when the object starts; ShowMouse frees and shows it, and
 * HideMouse hides and locks it again.
 */
using DG.Tweening.Core.Enums;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CursorHider : SingletonMonoBehaviour<CursorHider>
{
    void Start()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }


    // シーン切り替え時にマウスを表示
    public void ShowMouse()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    // ゲーム開始時に再び隠す
    public void HideMouse()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

}
