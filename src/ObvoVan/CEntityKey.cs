/*
 * Splits a dotted key into a location and a name at the last separator, and joins them back in
 * ToString. For example "a.b.c" gives location "a.b" and name "c", and ParentKey of that gives
 * location "a" and name "b".
 */
using UnityEngine;
namespace ObvoVan{
public class CEntityKey
{
public const string PATH_SEPARATOR=".";
private string m_location;
private string m_name;
public CEntityKey(string value="")
{
FromString(value);
}
public string Location
{
get
{
return m_location;
}
set
{
m_location=((value!=null)?value:string.Empty);
}
}
public string Name
{
get
{
return m_name;
}
set
{
m_name=((value!=null)?value:string.Empty);
}
}
public CEntityKey ParentKey
{
get
{
return new CEntityKey (m_location);
}
}
public bool IsEquals(CEntityKey key)
{
return m_location==key.Location && m_name==key.Name;
}
public CEntityKey Clone(string nameAppend="")
{
return(new CEntityKey (ToString ()+nameAppend));
}
public CEntityKey SetIn(CEntityKey parentKey)
{
Location=parentKey.ToString();
return this;
}
public CEntityKey SetIn(string parentKey)
{
Location=parentKey;
return this;
}
/// <summary>
/// A key with no dot has an empty location, so "c" gives location "" and name "c". A null value is
/// logged and then treated as empty.
/// </summary>
public CEntityKey FromString(string value)
{
if(value==null)
{
Debug.LogError("[CEntityKey] Can't set a null string for the CEntityKey - changing it to an empty string");
value=string.Empty;
}
int lastIndex=value.LastIndexOf(CEntityKey.PATH_SEPARATOR);
if(lastIndex==-1)
{
m_location=string.Empty;
m_name=value;
}
else
{
m_location=value.Substring(0,lastIndex);
m_name=value.Substring(lastIndex+1);
}
return this;
}
public override string ToString()
{
// With an empty location only the name is returned, so keys without a dot round-trip unchanged.
return(m_location==null || m_location==string.Empty)?m_name:m_location+CEntityKey.PATH_SEPARATOR+m_name;
}
}
}
