using UnityEngine;

/// <summary>
/// Utility class that uses Android's LocationManager's to get the 
/// country of the device.
/// </summary>
public class AndroidLocationUtil
{
	//--------------------------------------------------------------------//
	// BCS FUNCTIONS                                                      //
	//--------------------------------------------------------------------//	
	/// <summary>
	/// Returns the ISO code for the country of the current device; returns
	/// null if there is a problem finding the device's current country
	/// code via its location services (android only) (21/1/14)
	/// </summary>
	/// <returns>The country code or null if there was a problem</returns>
	public static string GetCountry2CharISO()
	{
		// Each Java proxy sits in a using block, so its JNI reference is released on every path,
		// including the early return from inside the nested blocks.
		using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			// get the android device activity
			using (var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// get our custom 'LocationUtil' in 'com.obvovan.location', which uses Android's basic
				// location api's to find out the country of the device
				using (var locationUtil = new AndroidJavaClass("com.obvovan.location.LocationUtil"))
				{
					// call static function of LocationUtil, 'GetCountryLocation2CharISO()', which returns a string
					// of the ISO country code
					string iso = locationUtil.CallStatic<string>("getCountryLocation2CharISO", activity);// returns lowercase always

					// make sure we have a proper string, as we could be returning 'null'
					if (iso != null)
					{
						// make sure we have a proper string
						if (iso.Length > 2)
						{
							// Longer codes are cut to their first two characters; a string shorter
							// than two characters is passed through unchanged.
							iso = iso.Substring(0, 2);
						}

						// return it as an upper case string
						return iso.ToUpper();
					}
				}
			}
		}

		// Android Java Code Wasn't able to fintd our 2 char iso code for the
		// users location
		Debug.LogError("[AndroidLocationUtil] Our LocationUtil java class returned null for the 2 char ISO country code");
		// Reached only when the Java side returned null, so callers must handle a null result.
		return null;
	}
}
