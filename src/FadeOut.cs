/*
 * Fades the alpha of a MeshRenderer material colour to zero after a delay, then may deactivate the
 * object and restore the starting colour. OnEnable records the start colour and an alpha-zero
 * target, Update eases toward that target each frame, and OnDisable or completion calls Reset to
 * put the original colour back.
 */
using UnityEngine;

[AddComponentMenu("Effects/FadeOut")]
public class FadeOut : MonoBehaviour
{
    public float scale = 1;
    public float delay = 0;
    public string colorName = "_Tint";
    public bool disableOnComplete = true;
    public bool resetOnComplete = true;

    private bool finished = false;
    private float startTime;

    private MeshRenderer mr;
    private Color startColor;
    private Color color;
    private Color targetColor;

    void OnEnable()
    {
        startTime = Time.time + delay;
        mr = gameObject.GetComponent<MeshRenderer>();

        finished = false;
        if (mr == null)
        {
            enabled = false;
            return;
        }

        color = mr.material.GetColor(colorName);
        startColor = color;
        targetColor = color;
        targetColor.a = 0;
    }

    void OnDisable()
    {
        Reset();
    }

    void Reset()
    {
        color = startColor;
        if (mr != null)
        {
            mr.material.SetColor(colorName, startColor);
        }
        finished = false;
    }

    void Update()
    {
        if (finished)
        {
            return;
        }

        float elapsed = Time.time - startTime;
        if (elapsed < 0.0f)
        {
            return;
        }

        // Each frame closes the fraction Time.deltaTime*scale of the remaining gap, so the fade
        // slows as it goes: with scale 1 and 0.02 s frames, alpha 1 becomes 0.98, then 0.9604.
        Color newcolor = Color.Lerp(color, targetColor, Time.deltaTime * scale);

        mr.material.SetColor(colorName, newcolor);
        color = newcolor;

        if (color == targetColor)
        {
            finished = true;
            if (disableOnComplete)
            {
                gameObject.active = false;
            }

            if (resetOnComplete)
            {
                Reset();
            }
        }
    }
}
