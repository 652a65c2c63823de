/*
 * Keeps the scene's lightmap textures on this component and puts them back at load. In edit mode
 * each Update copies LightmapSettings.lightmaps into the far and near lists. Awake rebuilds
 * LightmapData from those lists, pairing far and near textures by index.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LightmapDataSave : MonoBehaviour
{
    [SerializeField]
    public List<Texture2D> m_farLightmaps = null;
    public List<Texture2D> m_nearLightmaps = null;
    public bool m_applyOnAwake = true;

    void Awake()
    {
        if(m_applyOnAwake == false || m_farLightmaps == null || m_farLightmaps.Count == 0)
            return;

        LightmapData[] data = new LightmapData[m_farLightmaps.Count];

        for(int i = 0; i < data.Length; i++)
        {
            data[i] = new LightmapData();
            data[i].lightmapFar = m_farLightmaps[i];
            data[i].lightmapNear = m_nearLightmaps[i];
        }

        LightmapSettings.lightmaps = data;
    }

    void Update()
    {
        if(Application.isPlaying)
        {
            // In play mode the copying is not needed, so the component turns itself off on its
            // first Update.
            enabled = false;
            return;
        }

        LightmapData[] data = LightmapSettings.lightmaps;

        if(data == null || data.Length == 0)
            return;

        m_farLightmaps = new List<Texture2D>();
        m_nearLightmaps = new List<Texture2D>();

        foreach(LightmapData d in data)
        {
            m_farLightmaps.Add(d.lightmapFar);
            m_nearLightmaps.Add(d.lightmapNear);
        }
    }
}
