/*
 * Builds Unity colors: alpha-tinted copies of base colors, random bright colors from three
 * two-channel bases, and colors filled from float arrays.
 */
using UnityEngine;

/// <summary>
/// Use this to mass produce simple colors.
/// </summary>
public static class ColorHelper {
	public static Color[] BrightBases = new Color[] {
		new Color(1, 0, 1),// mag
		new Color(0, 1, 1), // Cyan
		new Color (1, 1, 0), // Yellow
	};
	public static Color Alpha(float aVal) {
		return new Color(1, 1, 1, aVal);
	}
	public static Color QuickColor(Color baseColor, float alpha) {
		// Multiplying by a white tint keeps the RGB channels and scales the base alpha by the
		// given value.
		return baseColor * Alpha(alpha);
	}
	public static Color Red(float alpha) {
		return QuickColor(Color.red, alpha);
	}
	public static Color RandomBright(float alpha, float colorStep) {
		int baseInd;
		Color baseColor;
        baseInd = Random.Range(0, BrightBases.Length);
        baseColor = BrightBases[baseInd];
		int colorInd = Random.Range(0, 2);
		// Moves the chosen index onto one of the base's full channels: magenta picks red or blue,
		// cyan green or blue, and yellow red or green.
		if (baseInd == 1 || (baseInd == 0 && colorInd != 0))
			colorInd += 1;
		float randCol = Random.value;
		// Rounds up to a multiple of colorStep, so 0.33 with a step of 0.25 becomes 0.5.
		float finalCol = Mathf.CeilToInt(randCol / colorStep) * colorStep;
		baseColor[colorInd] = finalCol;
		baseColor.a = alpha;
		return baseColor;
	}
	public static Color Convert(float[] p_floatArray) {
		if (p_floatArray == null || p_floatArray.Length == 0) {
			return Color.magenta;
		}
		
		Color cRet = Color.white;
		
		// Channels the array leaves out keep white's value of 1.
		for (int i = 0; i < p_floatArray.Length; i ++) {
			cRet[i] = p_floatArray[i];
		}
		
		return cRet;
	}
}
