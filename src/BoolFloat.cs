/*
 * Serializable optional float: TryGet returns floatValue when enabled, otherwise the caller's
 * fallback.
 */
using System;

[Serializable]
public class BoolFloat
{
    public bool enabled;
    public float floatValue;

    public float TryGet(float fallbackValue)
    {
        if (enabled)
        {
            return floatValue;
        }

        return fallbackValue;
    }
}
