/*
 * Float helpers: GetScaled remaps a value linearly from one range to another through
 * GetScaledZeroToOne, and Snap rounds to the nearest multiple of factor.
 */
using UnityEngine;

public static class FloatFunc
{
	public static float GetScaledZeroToOne(float value, float minVal, float valDif)
	{
		float diff = value - minVal;
		float ret = diff / valDif;
		return ret;
	}
	
	public static float GetScaled(float value, float minVal, float maxVal, float rangeMin, float rangeMax)
	{
		float origDif = maxVal - minVal;
		float rangeDif = rangeMax - rangeMin;
		
		float scaled = GetScaledZeroToOne(value, minVal, origDif);
		
		return rangeMin + (scaled * rangeDif);
	}
	
	public static float Snap(float value, float factor)
	{
		if (factor <= 0.0f){
			return value;
		}
		// Example: Snap(7, 5) gives 5 * Round(1.4) = 5, and Snap(8, 5) gives 10.
		return factor * (Mathf.Round(value/factor));
	}
}
