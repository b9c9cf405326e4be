/*
 * Per-tile floor settings: drag, accelerator force and shot-reset flags.
 */
using UnityEngine;

public class TileFloorProps : MonoBehaviour
{
    // Public props
    public float LinearDrag;
    public float AngularDrag;
    public Vector2 AcceleratorForce = Vector2.zero;
    public bool ShouldResetShot;
    public bool ShouldResetShotToStart;
}
