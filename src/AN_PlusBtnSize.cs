using UnityEngine;

/// <summary>
/// Values are explicit, 0 to 3, and SIZE_SMALL is what an uninitialised field holds.
/// </summary>
public enum AN_PlusBtnSize
{
    /**
     * Smallest possible button. The size of the standard Google+ icon.
     */
	SIZE_SMALL = 0, 
    /**
     * Fixed width medium size button.
     */
	SIZE_MEDIUM = 1, 
    /**
     * Fixed width tall button.
     */
	SIZE_TALL = 2, 
    /**
     * Variable width button (no larger than 450 px) with standard height (24 px) for standard styling in expected use cases. 
     * Buttons using this size will fill their parent up to a maximum value.
     */
	SIZE_STANDARD = 3
}
