/*
 * Zooms the mini-map camera found by the "MiniCamera" tag through plus and minus buttons. A press
 * changes the orthographic size by 1 at once. After a 0.3 s wait, Update keeps stepping it by 0.2
 * per frame while the button stays down, and the size is clamped to 30–60 on every step. Pressing
 * one button first releases the other, so only one direction repeats.
 */
using UnityEngine;

public class MiniCamera : MonoBehaviour
{
    Camera miniCamera;

    bool upTap;
    bool downTap;
    float tapWait;

    void Start()
    {
        // The lookup yields null when no object carries the tag, and the button handlers then
        // retry it.
        miniCamera = GameObject.FindWithTag("MiniCamera")?.transform.GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        if (tapWait > 0)
        {
            tapWait -= Time.deltaTime;
            return;
        }

        if (upTap)
        {
            miniCamera.orthographicSize = Mathf.Clamp(miniCamera.orthographicSize + 0.2f, 30, 60);
        }
        if (downTap)
        {
            miniCamera.orthographicSize = Mathf.Clamp(miniCamera.orthographicSize - 0.2f, 30, 60);
        }
    }

    public void PlusButtonDown()
    {
        MinusButtonUP();

        if (miniCamera == null)
        {
            miniCamera = GameObject.FindWithTag("MiniCamera")?.transform.GetComponent<Camera>();
        }
        if (miniCamera != null)
        {
            miniCamera.orthographicSize = Mathf.Clamp(miniCamera.orthographicSize + 1f, 30, 60);
            upTap = true;
            tapWait = 0.3f;
        }
    }

    public void PlusButtonUP()
    {
        upTap = false;
    }

    public void MinusButtonDown()
    {
        PlusButtonUP();
        if (miniCamera == null)
        {
            miniCamera = GameObject.FindWithTag("MiniCamera")?.transform.GetComponent<Camera>();
        }
        if (miniCamera != null)
        {
            miniCamera.orthographicSize = Mathf.Clamp(miniCamera.orthographicSize - 1f, 30, 60);
            downTap = true;
            tapWait = 0.3f;
        }
    }

    public void MinusButtonUP()
    {
        downTap = false;
    }

}
