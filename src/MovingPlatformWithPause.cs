/*
 * Moves a platform back and forth forever between its starting position and that position plus
 * moveAmount. It pauses waitTime at each end and shapes progress with moveCurve. Player-tagged
 * objects that collide with it are parented to it so they ride along, and are unparented when
 * contact ends.
 */
using UnityEngine;
using System.Collections;

public class MovingPlatformWithPause : MonoBehaviour
{
    [Header("設定")]
    [SerializeField]
    private Vector3 moveAmount = new Vector3(5f, 0f, 0f);

    [SerializeField]private float moveTime = 2f;
    [SerializeField] private float waitTime = 1f;
    [SerializeField] private AnimationCurve moveCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    private Vector3 startPos;
    private Vector3 endPos;

    void Start()
    {
        startPos = transform.position;
        // Both ends are fixed from the position at Start, so the path does not follow later
        // movement of the object's starting point.
        endPos = startPos + moveAmount;
        StartCoroutine(MoveCycle());
    }

    IEnumerator MoveCycle()
    {
        while (true)
        {
            yield return new WaitForSeconds(waitTime);
            // Yielding the nested enumerator runs the whole move before the next wait begins.
            yield return MoveOverTime(startPos, endPos, moveTime);

            yield return new WaitForSeconds(waitTime);
            yield return MoveOverTime(endPos, startPos, moveTime);
        }
    }

    IEnumerator MoveOverTime(Vector3 from, Vector3 to, float duration)
    {
        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // t can pass 1 on the last frame; the assignment after the loop still puts the
            // platform exactly on the end point.
            float t = elapsed / duration;
            transform.position = Vector3.Lerp(from, to, moveCurve.Evaluate(t));
            yield return null;
        }
        transform.position = to;
    }

    // =============================
    // プレイヤーの親子付けロジック
    // =============================
    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            // While parented, the player inherits the platform's motion.
            collision.transform.SetParent(transform);
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            collision.transform.SetParent(null);
        }
    }
}
