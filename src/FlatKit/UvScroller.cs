using UnityEngine;

namespace FlatKit {
/// Scrolls UV of the mesh to provide water or conveyor belt effect.
public class UvScroller : MonoBehaviour
{
    public Material targetMaterial;
    public float speedX;
    public float speedY;

    private Vector2 offset;
    private Vector2 initOffset;

    void Start()
    {
        // Both copies start from the material's current offset. The offset copy accumulates each
        // frame, and initOffset is kept for OnDisable.
        offset = targetMaterial.mainTextureOffset;
        initOffset = targetMaterial.mainTextureOffset;
    }

    void OnDisable()
    {
        // Return the material to its initial state to avoid scene changes in editor
        targetMaterial.mainTextureOffset = initOffset;
    }

    void Update()
    {
        // Speeds are UV units per second. For example, a speedX of 0.5 slides the texture half its
        // width each second.
        offset.x += speedX * Time.deltaTime;
        offset.y += speedY * Time.deltaTime;
        targetMaterial.mainTextureOffset = offset;
    }
}
}
