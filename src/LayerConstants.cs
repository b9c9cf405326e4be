/*
 * Holds the walls layer name as a compile-time constant string.
 */
using System;

public class LayerConstants
{
	//---------------------
	//- Environment
	//---------------------
	public const string WALLS = "Walls";
}
