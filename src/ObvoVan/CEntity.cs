/*
 * Entity with a key that identifies itself to the server as the entity class. Destroy clears the
 * key.
 */
using UnityEngine;
namespace ObvoVan{
public class CEntity:CDTOBase
{
public string Key{get;set;}
public CEntity()
{
ServerClassName=CConstants.C_ENTITY;
}
public override void Destroy()
{
Key=null;
}
public override string ToString()
{
return("[CEntity key: "+Key+"]");
}
}
}
