/*
 * Serializable registry entry that pairs a named Unity object with an optional component looked up
 * by type name. Update refreshes the recorded type string and the component. An entry with no
 * object or an empty name is skipped, and a failed lookup logs an error and sets
 * m_componentFailed.
 */
using System;
using UnityEngine;
using MitaRa.IO;

[Serializable]
public class RegObject
{
    public string m_name;
    public UnityEngine.Object m_object;
    public string m_collectComponent;
    public UnityEngine.Object m_component;
    public string m_objectType;
    public bool m_componentFailed;

    public bool Invalid
    {
        get
        {
            return this == null || m_object == null || m_name == string.Empty;
        }
    }

    public void Update()
    {
        if ( Invalid )
            return;

        if ( m_object != null )
            m_objectType = m_object.GetType().ToString();

        if ( m_collectComponent == string.Empty )
        {
            m_component = null;
            m_componentFailed = false;
            return;
        }

        // m_object must be a GameObject here, because the cast throws for any other object type.
        UnityEngine.Object newComponent = ((GameObject)m_object).GetComponent( m_collectComponent );
        if ( newComponent != null )
        {
            m_component = newComponent;
            m_componentFailed = false;
        }
        else
        {
            // m_component is left as it was.
            GlobalDebug.LogError( "[ObjReg] Component \"" + m_collectComponent + "\" doesn't exist on \"" + m_object.name + "\"!" );
            m_componentFailed = true;
        }
    }

    public bool m_remove;
}
