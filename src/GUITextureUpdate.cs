/*
 * After a delay, swaps the target GUITexture's texture for the one PrefabLoader returns for
 * m_texture, then removes this component.
 */
using UnityEngine;
using System.Collections;

public class GUITextureUpdate : MonoBehaviour
{
    public GUITexture m_target;
    public string m_texture;
    public bool m_selfDestroy = true;

    public float delay = 0.5f;

    private IEnumerator ThreadUpdate()
    {
        yield return new WaitForSeconds(delay);
        m_target.texture = PrefabLoader.Get<Texture>(m_texture);
        DestroyImmediate(this);
    }

    private void Update()
    {
        StartCoroutine(ThreadUpdate());
    }
}
