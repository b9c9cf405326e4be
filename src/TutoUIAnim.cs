/*
 * Bundles a UI object with its RectTransform, a start position, two middle positions, an end
 * position and a Tween created for that object. CreateTween records the positions and builds the
 * tween. DestroyTween and Destroy release it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ObvoVan;


public class TutoUIAnim
{
    public GameObject GObj;
    public RectTransform RectTransform;
    public Vector3 StartPos;
    public Vector3 MiddlePos1;
    public Vector3 MiddlePos2;
    public Vector3 EndPos;

    public Tween Tween;


    #region - Constructor

    public TutoUIAnim(UIBehaviour uiElement)
    {
        GObj = uiElement != null ? uiElement.gameObject : null;
        // The as-cast gives null when the transform is not a RectTransform; a null element leaves
        // both fields null.
        RectTransform =  uiElement != null ? (uiElement.transform as RectTransform) : null;
    }

    public TutoUIAnim(GameObject gObj)
    {
        GObj = gObj;
        RectTransform = gObj != null ? gObj.transform as RectTransform : null;
    }

    #endregion - Constructor

    #region - Public

    public void Destroy()
    {
        DestroyTween();
        GObj = null;
        RectTransform = null;
        Tween = null;
    }

    public Tween CreateTween(Vector3 start, Vector3 end)
    {
        // When only start and end are given, both middle points are zero.
        return CreateTween(start, end, Vector3.zero,  Vector3.zero);
    }
    public Tween CreateTween(Vector3 start, Vector3 end, Vector3 middle1, Vector3 middle2)
    {
        StartPos = start;
        MiddlePos1 = middle1;
        MiddlePos2 = middle2;
        EndPos = end;

        // Each call builds a new Tween bound to GObj and stores it in Tween in place of the
        // earlier reference.
        Tween = new Tween(GObj);

        return Tween;
    }

    public void DestroyTween()
    {
        // Null-checked, so calling it again after the tween is gone does nothing.
        if (Tween != null)
        {
            Tween.Destroy();
        }
        Tween = null;
    }

    #endregion - Public
}
