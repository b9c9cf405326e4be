using UnityEngine;

/// <summary>
/// Set annotation properties that are referenced by a GPSButton. 
/// This annotation is used for configuring GPSButtons that appear within promotions. 
/// </summary>
public enum AN_PlusBtnAnnotation
{
	/// <summary>
	/// ANNOTATION_NONE is 0, so it is the value of an unset field.
	/// </summary>
	ANNOTATION_NONE = 0, 
	ANNOTATION_BUBBLE = 1, 
	ANNOTATION_INLINE = 2
}
