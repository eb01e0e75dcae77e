/*
 * Pulls rigidbody-backed colliders tagged targetTag toward this object's centre while they stay in
 * the trigger, and caps their speed at maxSpeed.
 */
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using Unity.VisualScripting;
using Cysharp.Threading.Tasks;
using System.Runtime.ConstrainedExecution;
using TMPro;

public class StageBlackhole : MonoBehaviour
{
    [SerializeField]
    private float pullForce = 10f;  // 吸い込みの力

    [SerializeField]
    private float maxSpeed = 20f;  // 吸い込まれる速度

    [SerializeField]
    private string targetTag = "PlayerAttack";  // 引き寄せる対象のタグ

    private void OnTriggerStay(Collider other)
    {
        if (!other.CompareTag(targetTag))
            return;

        Rigidbody rb = other.attachedRigidbody;
        // Colliders without an attached Rigidbody are ignored, since there is nothing to push.
        if (rb == null)
            return;

        // ブラックホールに引き寄せる力を加える
        Vector3 direction = (transform.position - rb.position).normalized;
        // Acceleration mode ignores mass, so every tagged body is pulled at the same rate.
        rb.AddForce(direction * pullForce, ForceMode.Acceleration);

        // 速度制限
        if (rb.linearVelocity.magnitude > maxSpeed)
        {
            // The cap keeps the direction and only shortens the velocity; with the default
            // maxSpeed, a speed of 30 becomes 20.
            rb.linearVelocity = rb.linearVelocity.normalized * maxSpeed;
        }
    }
}
