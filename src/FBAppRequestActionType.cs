/// <summary>
/// Facebook app request actions; Undefined is last (3), so a default value reads as Send.
/// </summary>
public enum FBAppRequestActionType
{
	Send, 
	AskFor, 
	Turn, 
	Undefined
}
