/*
 * Records permission scope to status pairs read from dictionaries and answers whether a given
 * scope holds the GRANDED status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PermissionsManager
{
	public static string SCOPE_USER_FRIENDS = "user_friends";
	
	public static string GRANDED = "granted";
	public static string DECLINED = "declined";

	private Dictionary<string, string> m_allPermissions;
	private PermissionsLoadingStatus m_loadStatus;
	
	
	public PermissionsLoadingStatus LoadStatus
	{
		get { return m_loadStatus; }
		set { m_loadStatus = value; }
	}
	
	
	public PermissionsManager()
	{
		m_allPermissions = new Dictionary<string, string>();
	}
	
	
	public void Destroy()
	{
		m_allPermissions = null;
	}
	
	
	/// <summary>
	/// Scopes never recorded count as not granted.
	/// </summary>
	public bool IsGranded(string scope)
	{
		if (m_allPermissions.ContainsKey(scope))
			return m_allPermissions[scope] == GRANDED;
		
		return false;
	}
	
	
	/// <summary>
	/// Dictionaries missing either key are ignored; Dictionary.Add throws if the same permission is
	/// added a second time.
	/// </summary>
	public void FromDictionnary(IDictionary dico)
	{
		if (dico.Contains("permission") && dico.Contains("status"))
			m_allPermissions.Add(Convert.ToString(dico["permission"]), Convert.ToString(dico["status"]));
	}
}
