using UnityEngine;

public static class FloatExtensions
{
    /** Converts this float to an int with 3dp precision */
    public static int ToServerInt(this float f)
    {
        // Example: 1.2345 becomes 1235. Values beyond about ±2.1 million overflow int.
        return Mathf.RoundToInt(f * 1000);
    }
}
