/*
 * Drives the opponent panel's fade through its FadingComponent: InitFading hides it at zero alpha,
 * StartFading runs a single non-repeating half-second fade from zero alpha, and ResetFading stops
 * the fade and restores full alpha.
 */
#region
using UnityEngine;
#endregion

public class OpponentPreGameDisplayer : MonoBehaviour
{

    public FadingComponent FadingComponent;

    public void OnDestroy()
    {
        FadingComponent = null;
    }

    public void InitFading()
    {
        FadingComponent.Alpha = 0f;
    }

    public void StartFading()
    {
        FadingComponent.FadingDuration = 0.5f;
        FadingComponent.MinAlpha = 0f;
        FadingComponent.Alpha = 0f;
        FadingComponent.Repeat = false;
        FadingComponent.ResetAlphaOnDisable = false;
        FadingComponent.enabled = true;
    }

    public void ResetFading()
    {
        FadingComponent.enabled = false;
        FadingComponent.Alpha = 1f;
    }



}
