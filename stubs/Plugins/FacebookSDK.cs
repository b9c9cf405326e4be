// Stand-in for the Facebook SDK (FB, FBResult, FacebookDelegate; namespace Facebook: HttpMethod,
// IFacebook, FBComponentFactory, IfNotExist, IOSFacebook). It initialises (through SPFacebook.Init),
// never signs anyone in, and FB.API answers with an error.
using System.Collections.Generic;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public FBResult(string error)
	{
		Error = error;
	}

	public string Error { get; private set; }
}

public static class FB
{
	public static bool IsInitialized { get; internal set; }

	/// <summary>Nobody is ever signed in.</summary>
	public static bool IsLoggedIn
	{
		get { return false; }
	}

	/// <summary>No graph service here: the callback gets an error at once.</summary>
	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		if (callback != null) callback(new FBResult("Not signed in: no graph service on this machine"));
	}

	public abstract class CompiledFacebookLoader : MonoBehaviour
	{
		protected abstract Facebook.IFacebook fb { get; }
	}
}

namespace Facebook
{
	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public interface IFacebook
	{
	}

	public enum IfNotExist
	{
		AddNew,
		ReturnNull
	}

	public class IOSFacebook : MonoBehaviour, IFacebook
	{
	}

	/// <summary>The SDK's components live on one GameObject, kept across scene loads.</summary>
	public static class FBComponentFactory
	{
		private static GameObject s_gameObject;

		public static T GetComponent<T>(IfNotExist ifNotExist = IfNotExist.AddNew) where T : MonoBehaviour
		{
			if (s_gameObject == null)
			{
				s_gameObject = new GameObject("FacebookSDK");
				Object.DontDestroyOnLoad(s_gameObject);
			}

			T component = s_gameObject.GetComponent<T>();
			if (component == null && ifNotExist == IfNotExist.AddNew)
			{
				component = s_gameObject.AddComponent<T>();
			}
			return component;
		}
	}
}
