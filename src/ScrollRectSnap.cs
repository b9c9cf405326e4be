/*
 * Makes a ScrollRect settle on grid items, clamps scrolling to limits and enlarges items near the
 * screen centre. Init turns the grid layout into one normalized scroll position per item, or per
 * column for a fixed-row horizontal grid, and sets the allowed range. OnBeginDrag and OnEndDrag
 * must be wired to the drag events. After a drag ends and the velocity falls below 100, Update
 * picks a target index and eases toward it each frame. Init reads m_isVertical, which Start sets
 * from the ScrollRect, so Init should run after Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectSnap : MonoBehaviour {
    /// <summary>
    /// When false, the scroll range extends past the first and last allowed items by a fraction of
    /// one item step.
    /// </summary>
    private static bool LIMIT_MINMAX_POS_TO_MINMAX_INDEX = false;

    [SerializeField]
    public ScrollRect ScrollRect;
    [SerializeField]
    public GridLayoutGroup GridLayout;
    [SerializeField]
    public Image ImgDropShadow;

    /// <summary>
    /// Null until Init receives items; Update does nothing while it is null.
    /// </summary>
    private List<Transform> m_gameObjectsDisplayed;
    private bool m_isVertical = true;
    
    /// <summary>
    /// Extra scale given to an item at the centre, added to 1.
    /// </summary>
    private float m_currentMaxScale;
    /// <summary>
    /// Screen-space coordinate along the scroll axis where items reach full scale.
    /// </summary>
    private float m_centerPosition;
    /// <summary>
    /// Normalized scroll position that centres each item index, or each column for fixed-row
    /// horizontal grids.
    /// </summary>
    private float[] m_gameObjectsPositions;

    private float m_minPos;
    private float m_maxPos;
    private float m_posAtDragStart;
    private bool m_isSnapping;
    private bool m_shouldLookForSnapPos;
    /// <summary>
    /// Target index, kept within m_minIndex..m_maxIndex by _snapToIndex.
    /// </summary>
    private int m_snapIndex;
    /// <summary>
    /// Normalized distance a drag must cover to change item; it stays 0 when ShouldUseMinDragMove
    /// is false, so any movement counts.
    /// </summary>
    private float m_minDragMove;
    private int m_minIndex;
    private int m_maxIndex;
    /// <summary>
    /// Index to snap to on the first Update after Init; -1 means none.
    /// </summary>
    private int m_indexToStart = -1;
    private bool m_readyToSnap;
    
    private static float MAX_SCALE_DISPLAYER_LANDSCAPE = 0.25f;
    private static float MAX_SCALE_DISPLAYER_PORTRAIT = 0.3f;
    private static float MIN_VELOCITY_BEFORE_SNAP = 100f;

    public bool ShouldScaleObject = true;
    public bool ShouldUseMinDragMove = true;

    public Transform Content {
        get { return GridLayout.transform; }
    }

    /************************************************************************************************/
    #region MonoBehaviour
    /************************************************************************************************/

    public void Start() {
        m_isVertical = ScrollRect.vertical;
        if(m_isVertical) {
            // The centre works out to the ScrollRect's own screen y: with height 1920 and y 900
            // the space is 120 and the centre (1920 - 120) / 2 is 900.
            float refScreenContentSpace = Screen.height - (ScrollRect.transform.position.y * 2f);
            m_currentMaxScale = MAX_SCALE_DISPLAYER_PORTRAIT;
            m_centerPosition = (Screen.height-refScreenContentSpace) * 0.5f;
        } else {
            m_currentMaxScale = MAX_SCALE_DISPLAYER_LANDSCAPE;
            m_centerPosition = Screen.width * 0.5f;
        }   
    }

    public void OnDestroy() {
        ScrollRect = null;
        GridLayout = null;
        ImgDropShadow = null;
        m_gameObjectsDisplayed = null;
        m_gameObjectsPositions = null;
    }

    /// <summary>
    /// indexLimit must hold exactly two entries, min and max index; any other length falls back to
    /// the full range.
    /// </summary>
    public void Init(List<Transform> listGameObjectsDisplayed, int indexToStart = -1, int[] indexLimit = null) {
        m_gameObjectsDisplayed = listGameObjectsDisplayed;
        int count = m_gameObjectsDisplayed != null ? m_gameObjectsDisplayed.Count : 0;

        if(count == 0) {
            Debug.LogWarning("[ScrolLRectSnap.Init] Can't display gameObject as we don't have any");
            return;

        } else if(!m_isVertical && GridLayout.constraintCount > 1 && GridLayout.constraint == GridLayoutGroup.Constraint.FixedRowCount) {
            // Columns are the item count divided by rows, rounded up, so 7 items in 2 rows give 4
            // columns.
            count = Mathf.CeilToInt((float)m_gameObjectsDisplayed.Count / GridLayout.constraintCount);
        }

        Rect totalRect = ((RectTransform)GridLayout.transform).rect;

        float itemSize = 0f;
        float spacing = 0f;
        float contentSize = 0f;

        if(m_isVertical) {
            itemSize = GridLayout.cellSize.y;
            spacing = GridLayout.spacing.y;
            contentSize = totalRect.height;
        } else {
            itemSize = GridLayout.cellSize.x;
            spacing = GridLayout.spacing.x;
            contentSize = totalRect.width;
        }

        // Five items of 100 with spacing 20 give 580; in a grid rect 300 wide the overflow is 280.
        float totalContentSize = (itemSize * count) + (spacing * (count - 1));
        // Normalized scroll covers only the overflow; if the content fits, every position below is
        // zero.
        float contentOffset = totalContentSize - contentSize;
        
        m_gameObjectsPositions = new float[count];

        float currentPos = 0f;
        for (int i = 0; i < count; i++) {
            // Item centre from the start of the grid, minus half the grid rect; with the numbers
            // above, item 0 gives (50 - 150) / 280 ≈ -0.36 and item 1 gives 20 / 280 ≈ 0.07.
            currentPos = ((itemSize * 0.5f) + ((itemSize + spacing) * i)) - (contentSize * 0.5f);
            // Vertical indices are stored in reverse because a vertical normalized position of 1
            // is the top, so item 0 gets the largest value.
            int indexValue = m_isVertical ? count - i - 1 : i;
            m_gameObjectsPositions[indexValue] = contentOffset > 0f ? currentPos/contentOffset : 0f;
        }

        if(indexLimit != null && indexLimit.Length == 2) {
            m_minIndex = indexLimit[0];
            m_maxIndex = indexLimit[1];
        } else {
            m_minIndex = 0;
            m_maxIndex = count - 1;
        }

        float extraToAdd = 0f;
        if(!LIMIT_MINMAX_POS_TO_MINMAX_INDEX) {
            float percentageOfSpacingToAdd = m_isVertical ? 0.4f : 0.6f;
            // Margin of 60% (horizontal) or 40% (vertical) of one item step; a horizontal step of
            // 0.43 gives about 0.26.
            extraToAdd = count > 1 ? (m_gameObjectsPositions[1] - m_gameObjectsPositions[0]) * percentageOfSpacingToAdd : 0f;
        }

        m_minPos = m_gameObjectsPositions[m_minIndex] - extraToAdd;
        m_maxPos = m_gameObjectsPositions[m_maxIndex] + extraToAdd;

        // Vertical positions fall as the index rises and the margin is negative there, so after
        // the swap the limits still widen by the same amount on both sides.
        if(m_isVertical) {
            float tempPos = m_minPos;
            m_minPos = m_maxPos;
            m_maxPos = tempPos;
        }

        if(ShouldUseMinDragMove) {
            // A quarter of the average range per item; a range of 1.2 over 4 items gives 0.075.
            m_minDragMove = ((m_maxPos - m_minPos)/count) * 0.25f;
        }

        if(indexToStart != -1) {
            // The start snap is deferred to Update.
            m_readyToSnap = true;
            m_indexToStart = indexToStart;
        }
    }

    public void OnBeginDrag() {
        // Records where the drag began and cancels any running snap so it does not fight the
        // finger.
        m_posAtDragStart = m_isVertical ? ScrollRect.verticalNormalizedPosition : ScrollRect.horizontalNormalizedPosition;
        _stopSnapping();
    }

    public void OnEndDrag() {
        // Only flags the search; the target is picked in Update once the inertia has slowed.
        m_shouldLookForSnapPos = true;
    }

    protected void Update() {
        if(m_gameObjectsDisplayed == null) {
            return;
        }
        
        if(m_readyToSnap) {
            m_readyToSnap = false;
            _snapToIndex(m_indexToStart);
        }

        // Holding the mouse button or a touch cancels an active snap.
        if (Input.GetMouseButton(0)) {
            if (m_isSnapping) {
                _stopSnapping();
            }
        }

        float velocity = ScrollRect.velocity.magnitude;
        // After a drag that moved farther than m_minDragMove, the nearest item is chosen; a
        // shorter drag snaps back to the previous target.
        if (velocity < MIN_VELOCITY_BEFORE_SNAP && m_shouldLookForSnapPos) {
            float testPos = m_isVertical ? ScrollRect.verticalNormalizedPosition : ScrollRect.horizontalNormalizedPosition;
            int indexToSnap = m_snapIndex;

            if (System.Math.Abs(m_posAtDragStart - testPos) > m_minDragMove) {
                indexToSnap = _getClosestSnapIndex();

                if(indexToSnap == -1) {
                    indexToSnap = m_snapIndex;
                }
            }
            
            _snapToIndex(indexToSnap);
            m_shouldLookForSnapPos = false;
        }

        float currentScrollPos = m_isVertical ? ScrollRect.verticalNormalizedPosition : ScrollRect.horizontalNormalizedPosition;   
        if(ImgDropShadow != null) {
            // The shadow hides above 1 and shows below 1; exactly 1 leaves it as it is.
            if(currentScrollPos > 1f && ImgDropShadow.IsActive()) {
                ImgDropShadow.gameObject.SetActive(false);
            } else if(currentScrollPos < 1f && !ImgDropShadow.IsActive()) {
                ImgDropShadow.gameObject.SetActive(true);
            }
        }

        if(m_isSnapping) {
            float targetPos = m_gameObjectsPositions[m_snapIndex];
            if(m_isVertical) {
                // Eases by deltaTime × 5 of the remaining gap per frame, about 8% at 60 fps, so it
                // approaches the target and snapping stays on until the next press or drag.
                ScrollRect.verticalNormalizedPosition = Mathf.Lerp(currentScrollPos, targetPos, Time.deltaTime * 5f);
            } else {
                ScrollRect.horizontalNormalizedPosition = Mathf.Lerp(currentScrollPos, targetPos, Time.deltaTime * 5f);
            }
        }

        // Clamped every frame, so elastic or inertial movement cannot pass the limits from Init.
        if(m_isVertical) {
            if (ScrollRect.verticalNormalizedPosition < m_minPos) {
                ScrollRect.verticalNormalizedPosition = m_minPos;
            } else if (ScrollRect.verticalNormalizedPosition > m_maxPos) {
                ScrollRect.verticalNormalizedPosition = m_maxPos;
            }
        } else {
            if (ScrollRect.horizontalNormalizedPosition < m_minPos) {
                ScrollRect.horizontalNormalizedPosition = m_minPos;
            } else if (ScrollRect.horizontalNormalizedPosition > m_maxPos) {
                ScrollRect.horizontalNormalizedPosition = m_maxPos;
            }   
        }
        
        if(ShouldScaleObject) {
            Vector3 scale = new Vector3();
            foreach (Transform trans in m_gameObjectsDisplayed) {
                // Ratio of the item's screen position to the centre, clamped to 0..2 and folded
                // around 1; with centre 900 an item at 1350 gives 1.5, then 0.5, so its scale is 1
                // + 0.3 × 0.5 = 1.15.
                float defaultValue = m_isVertical ? trans.position.y / m_centerPosition : trans.position.x / m_centerPosition;

                defaultValue = (defaultValue < 0f) ? 0f : (defaultValue > 2f) ? 2f : defaultValue;

                if(defaultValue > 1f) {
                    defaultValue = 1f - (defaultValue - 1f);
                }
                
                float targetScale = (float)Math.Round(1f + (m_currentMaxScale * defaultValue), 2);

                float valueDiff = trans.localScale.x - targetScale;
                // Only adjusts when more than 0.01 off, moving 10% of the way each frame.
                if(valueDiff < -0.01f || valueDiff > 0.01f) {
                    scale.Set(targetScale, targetScale, targetScale);
                    trans.localScale = Vector3.Lerp(trans.localScale, scale, 0.1f);
                }
            }
        }
    }

    #endregion
    /************************************************************************************************/
    #region Private methods
    /************************************************************************************************/

    private int _getClosestSnapIndex(int dir = 0) {
        float currentPos = m_isVertical ? ScrollRect.verticalNormalizedPosition : ScrollRect.horizontalNormalizedPosition;   
        float minDist = float.MaxValue;
        int closestIndex = -1;
        for (int i = 0, count = m_gameObjectsPositions.Length; i < count; i++) {
            if(dir != 0) {
                if(m_isVertical) {
                    if((dir == -1 && m_gameObjectsPositions[i] < currentPos) || 
                        (dir == 1 && m_gameObjectsPositions[i] > currentPos)) {
                        continue;
                    }
                } else {
                    if((dir == -1 && m_gameObjectsPositions[i] > currentPos) || 
                        (dir == 1 && m_gameObjectsPositions[i] < currentPos)) {
                        continue;
                    }
                }
            }
            
            float distToPoint = m_gameObjectsPositions[i] - currentPos;
            if(distToPoint < 0f) {
                distToPoint = -distToPoint;
            }
            
            if (distToPoint < minDist) {
                minDist = distToPoint;
                closestIndex = i;
            }
        }
        
        if(closestIndex == -1) {
            closestIndex = dir == -1 ? 0 : m_gameObjectsPositions.Length - 1;
        }

        return closestIndex;
    }

    /// <summary>
    /// Direction comes from which side of the drag start the current position lies, inverted for
    /// vertical to match its reversed positions.
    /// </summary>
    private int _getClosestSnapIndex(float startingDragPos) {
        float currentPos = m_isVertical ? ScrollRect.verticalNormalizedPosition : ScrollRect.horizontalNormalizedPosition;

        int dir = currentPos < startingDragPos ? -1 : 1;
        if(m_isVertical) {
            dir *= -1;
        }

        return _getClosestSnapIndex(dir);
    }

    private void _snapToIndex(int index) {
        m_isSnapping = true;
        // Clamps to the Init limits; with limits 1..3, index 5 snaps to 3.
        m_snapIndex = index < m_minIndex ? m_minIndex : index > m_maxIndex ? m_maxIndex : index;
    }

    private void _stopSnapping() {
        m_isSnapping = false;
        // Clears the pending search too, so a new drag cannot snap before OnEndDrag.
        m_shouldLookForSnapPos = false;
    }

    #endregion // Private methods
    /************************************************************************************************/
}
