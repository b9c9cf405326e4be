public static class IntExtensions
{
    /** Converts this int into a float, with 3dp precision */
    public static float ToClientFloat(this int i)
    {
        // Inverse of ToServerInt. Example: 1235 becomes 1.235.
        return i / 1000.0f;
    }

    /** Two digits at least, as a time shows it: 5 gives "05", 12 gives "12" */
    public static string GetTimeNumberFormat(this int i)
    {
        return i.ToString("00");
    }
}
