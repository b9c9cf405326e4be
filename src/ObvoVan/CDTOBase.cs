/*
 * Base for objects sent to or received from the server. The class field names the server-side
 * type, and subclasses clear their state in Destroy.
 */
using UnityEngine;
using Newtonsoft.Json;
namespace ObvoVan{
public class CDTOBase
{
[JsonProperty(PropertyName="class")]
public string ServerClassName;
public CDTOBase()
{
}
public virtual void Destroy()
{
}
}
}
