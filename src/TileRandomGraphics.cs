/*
 * On Awake, gives the renderer one sprite picked at random from the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileRandomGraphics : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public List<Sprite> sprites;

    private void Awake()
    {
        if (sprites != null)
        {
            // Random.Range with int arguments excludes the maximum, so any index from 0 to Count -
            // 1 can come up.
            spriteRenderer.sprite = sprites[Random.Range(0, sprites.Count)];
        }
    }

    public void OnDestroy()
    {
        spriteRenderer = null;
        sprites = null;
    }
}
