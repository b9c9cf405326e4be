/// <summary>
/// Key strings for tracking: a default key, a test key and a production key.
/// </summary>
public class TrackingConstants {
	public const string API_KEY = "YOUR_API_KEY";
    public const string API_KEY_TEST = "YOUR_API_KEY_TEST";
	public const string API_KEY_PROD = "YOUR_API_KEY_PROD";
}
