/*
 * Follows the target in LateUpdate by lerping toward the target plus an offset, pausing during a
 * boss wait. The Shake coroutine writes shakeOffset, which LateUpdate removes before the lerp and
 * adds back afterward, so shaking never builds up in the follow position.
 */
using System.Collections;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [Header("追従するターゲット")]
    [SerializeField] private Transform target;

    [Header("カメラのオフセット")]
    [SerializeField] private Vector3 offset;
    [SerializeField] private Vector3 offsetBase;

    [Header("追従のスピード")]
    [SerializeField] private float smoothSpeed = 0.125f;
    

    private void LateUpdate()
    {
        if(SingletonMonoBehaviour<UIManager>.Instance.bossWait) {
            return;
        }

        if (target == null) { return; }

        // offsetBase is used only during the Base state and offset at all other times.
        var offse = SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Base ? offsetBase: offset;
        

        Vector3 desiredPosition = target.position + offse;

        // Removing the current shake first lets the lerp work on the unshaken position.
        Vector3 smoothedPosition = Vector3.Lerp(transform.position - shakeOffset, desiredPosition, smoothSpeed);

        transform.position = smoothedPosition + shakeOffset;
    }

    #region カメラの揺れ演出
    [Header("カメラを揺らす設定")]
    [SerializeField] private float duration = 1f;
    [SerializeField] private float magnitude = 1.5f;

    private Vector3 shakeOffset = Vector3.zero;

    /// <summary>
    /// Must be run with StartCoroutine. Arguments of zero or less fall back to the serialized
    /// duration and magnitude. The shake shrinks linearly from m to 0, stays in the XY plane, and
    /// is cleared to zero at the end.
    /// </summary>
    public IEnumerator Shake(float customDuration = -1f, float customMagnitude =-1f)
    {
        float d = customDuration > 0 ? customDuration : duration;
        float m = customMagnitude > 0 ? customMagnitude : magnitude;

        float elapsed = 0.0f;

        while (elapsed < d)
        {
            float damper = 1.0f - (elapsed / d);
            shakeOffset = Random.insideUnitSphere * m * damper;
            shakeOffset.z = 0;

            elapsed += Time.deltaTime;
            yield return null;
        }

        shakeOffset = Vector3.zero;
    }
    #endregion
}
