/*
 * Holds editor settings for resizing, blurring, tinting and blending a screenshot and for where to
 * save it. It has fields only, with no methods.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FilterScreenshot : MonoBehaviour
{
    public bool resize;
    public int newSize;
    
    public bool doBlur;
    public int blurSize;

    public bool doMultiply;
    public Color multiplyValue = Color.white;

    public bool doBlend;
    public Color blendValue = new Color(0,0,0,0);

    public string savePath;

    public GUITexture appliedGUITexture;

    public bool generate;

    public Texture2D result;

    bool captureComplete;
}
