/*
 * Puts the given sprite on the renderer with the given rotation and scale, and hides its object
 * when AnimeEnd is called.
 */
using UnityEngine;

public class AfterEffect : MonoBehaviour {
	[SerializeField] private SpriteRenderer spriteRenderer;
	public void SetInit(Sprite sp, Vector3 scale, Quaternion rot) {
		spriteRenderer.sprite = sp;
		transform.rotation = rot;
		transform.localScale = scale;
	}
	public void AnimeEnd() {
		gameObject.SetActive(false);
	}
}
