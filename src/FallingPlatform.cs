/*
 * Makes a platform shake for fallDelay seconds after the player touches it, then fall under
 * physics, then return to its starting pose after respawnTime. isFalling stops further contacts
 * from starting another sequence until ResetPlatform clears it.
 */
using UnityEngine;
using System.Collections;

public class FallingPlatform : MonoBehaviour
{
    [Header("基本設定")]
    [Tooltip("乗ってから落下するまでの待ち時間（秒）")]
    public float fallDelay = 1.0f;
    [Tooltip("落下してから元の位置に戻るまでの時間（秒）")]
    public float respawnTime = 3.0f;

    [Header("演出設定")]
    [Tooltip("揺れの激しさ（0.05〜0.1くらいがおすすめ）")]
    public float shakeIntensity = 0.05f;

    private Rigidbody rb;
    private Vector3 initialPosition;
    private Quaternion initialRotation;
    private bool isFalling = false;

    void Start()
    {
        // A Rigidbody must be on the same object, since every later step uses rb.
        rb = GetComponent<Rigidbody>();

        // 初期位置を覚えておきます
        initialPosition = transform.position;
        // Captured once, so every shake and reset returns to where the platform began in the
        // scene.
        initialRotation = transform.rotation;

        // 重力の影響を受けないように固定しておきます
        rb.isKinematic = true;
    }

    void OnCollisionEnter(Collision collision)
    {
        // プレイヤーが乗った（当たった）ら、落下シーケンスを開始
        if (collision.gameObject.CompareTag("Player") && !isFalling)
        {
            StartCoroutine(FallSequence());
        }
    }

    IEnumerator FallSequence()
    {
        isFalling = true;

        // --- 1. 振動（プルプル震える演出） ---
        float timer = 0f;
        while (timer < fallDelay)
        {
            // 元の位置から少しだけランダムにずらして揺らす
            transform.position = initialPosition + Random.insideUnitSphere * shakeIntensity;

            timer += Time.deltaTime;
            yield return null; // 次のフレームまで待機
        }

        // 揺れが終わったら正確な位置に戻す
        transform.position = initialPosition;

        // --- 2. 落下 ---
        rb.isKinematic = false; // 物理演算をオンにして落とす
        // From here the body falls freely; the coroutine simply waits out respawnTime.
        rb.useGravity = true;   // 重力をオンにする

        // --- 3. リスポーン（元に戻す演出） ---
        yield return new WaitForSeconds(respawnTime);

        ResetPlatform();
    }

    void ResetPlatform()
    {
        // 物理的な動き（速度や回転）をリセット
        rb.linearVelocity = Vector3.zero;
        // Clears the speed and spin gained while falling before the body is made kinematic again.
        rb.angularVelocity = Vector3.zero;

        // 重力を切り、動かない状態に戻す
        rb.isKinematic = true;

        // 位置と回転を最初の状態に戻す
        transform.position = initialPosition;
        transform.rotation = initialRotation;

        isFalling = false;
    }
}
