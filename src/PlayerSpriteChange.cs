/*
 * Holds the player's current sprite set and an optional rainbow set, and shows frame num of each
 * on its own renderer.
 */
using UnityEngine;


public class PlayerSpriteChange : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private SpriteRenderer spriteRainbowRenderer;
    [SerializeField] private Sprite[] sprites;
    [SerializeField] private Sprite[] enemyRainbow;
    /// <summary>
    /// num must be a valid index into sprites and, when enemyRainbow isn't empty, into it too; an
    /// empty sprites array does nothing.
    /// </summary>
    public void ChangeSprite(int num)
    {
        if (sprites.Length == 0) return;
        spriteRenderer.sprite = sprites[num];
        if(enemyRainbow.Length != 0)
        spriteRainbowRenderer.sprite = enemyRainbow[num];


    }

    public void SpriteChange(Sprite[] sp)
    {
        // Stores the array reference itself; Player calls this when the color changes.
        sprites = sp;

    }

    public void RainbowSpriteChange(Sprite[] sp)
    {
        enemyRainbow = sp;
    }
}
