using UnityEngine;

public static class ColourUtil
{
	/// <summary>
	/// A colour from a Flash-style 0xRRGGBB number, fully opaque; e.g. 3374066 (0x337BF2) gives
	/// (0.2, 0.48, 0.95, 1).
	/// </summary>
	public static Color FromFlashRGB(long rgb)
	{
		return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
	}

	/// <summary>
	/// A colour from 0-255 components.
	/// </summary>
	public static Color FromUint(uint r, uint g, uint b, uint a)
	{
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}

	/// <summary>
	/// from moved the fraction amount toward to: 0 gives from, 1 gives to.
	/// </summary>
	public static Color Blend(Color from, Color to, float amount)
	{
		return Color.Lerp(from, to, amount);
	}
}
