/*
 * Renders everything this camera draws with one replacement shader.
 */
using UnityEngine;

public class SetShader : MonoBehaviour
{
    public Shader overrideShader;

    void Start()
    {
        camera.SetReplacementShader(overrideShader, string.Empty);
    }
}
