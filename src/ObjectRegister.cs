/*
 * Keeps one static, name-keyed list of RegObject entries that every ObjectRegister and any static
 * caller share, so a script can look up an object or component by name. Each component adds its
 * m_registration in Awake and removes it in OnDestroy, and ExecuteInEditMode makes this happen in
 * the editor too. Register replaces an entry of the same name with a warning. Get and the typed
 * getters read entries by name, and ReplaceObject swaps the object of a live entry in place.
 * Lookups made before the first Register return null or -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tool used to register any objects you want referenceable from other
/// scripts independent of script references
/// </summary>
[ExecuteInEditMode()]
public class ObjectRegister : MonoBehaviour
{
    public RegObject m_registration;
    public bool m_ignore = false;

    [SerializeField(), HideInInspector()]
    private UnityEngine.Object m_object;
    /// <summary>
    /// Static, so every instance shares it. The first Register call creates it.
    /// </summary>
    private static List<RegObject> m_items;

    public static void Register(RegObject pObject)
    {
        if (pObject == null)
        {
            return;
        }

        string name = pObject.m_name;
        if (name == string.Empty || name == null)
        {
            return;
        }

        if (m_items == null)
        {
            m_items = new List<RegObject>();
        }

        int nullIndex = -1;
        // One pass finds both the entry with this name and the first null slot, so a new name can
        // fill a slot instead of growing the list.
        int index = GetIndexOrNull(name, ref nullIndex);

        if (index != -1)
        {
            GlobalDebug.LogWarning("Overriding \"" + name + "\" existing registration FROM:" + m_items[index].m_object + " TO:" + pObject.m_object);
            m_items[index] = pObject;
            return;
        }

        if (nullIndex != -1)
        {
            m_items[nullIndex] = pObject;
        }
        else
        {
            m_items.Add(pObject);
        }
    }

    public static void Unregister(RegObject pObject)
    {
        if (pObject == null || m_items == null)
        {
            return;
        }

        string name = pObject.m_name;
        if (name == string.Empty || name == null)
        {
            return;
        }

        // Only this entry goes: one that a later registration of the name overrode leaves the newer
        // entry in place; OnDestroy keeps an entry that ReplaceObject handed on.
        int index = GetIndex(name);
        if (index == -1 || m_items[index] != pObject)
        {
            return;
        }

        m_items.RemoveAt(index);
    }

    public static int GetIndexOrNull(string name, ref int r_nullIndex)
    {
        // Reset before the early return so that callers get -1 whenever no null slot was seen.
        r_nullIndex = -1;
        if (m_items == null || m_items.Count == 0)
        {
            return -1;
        }

        for (int i = 0; i < m_items.Count; ++i)
        {
            // Only the first null slot is kept, and later ones are passed over.
            if (r_nullIndex == -1 && m_items[i] == null)
            {
                //Remebers the item where we can fill in a value.
                r_nullIndex = i;
            }

            if (m_items[i].m_name == name)
            {
                return i;
            }
        }

        return -1;
    }

    public static int GetIndex(string name)
    {
        int nullIndex = -1;
        return GetIndexOrNull(name, ref nullIndex);
    }

    public static T GetComponent<T>(string pName) where T : Component
    {
        RegObject registeredObj = Get(pName);
        if (registeredObj == null || registeredObj.m_component == null)
        {
            return null;
        }

        // A registered component that is not a T makes this cast throw InvalidCastException rather
        // than return null.
        return (T)registeredObj.m_component;
    }

    public static T GetObject<T>(string pName) where T : UnityEngine.Object
    {
        RegObject registeredObj = Get(pName);
        if (registeredObj == null || registeredObj.m_object == null)
        {
            return null;
        }

        return (T)registeredObj.m_object;
    }

    public static void ReplaceObject<T>(string pName, T p_newObj) where T : UnityEngine.Object
    {
        RegObject registeredObj = Get(pName);
        if (registeredObj == null)
        {
            return;
        }

        // This changes the registered entry itself, so every later Get of this name sees the new
        // object. An unknown name changes nothing.
        registeredObj.m_object = p_newObj;
    }

    public static RegObject Get(string name)
    {
        if (m_items == null || m_items.Count == 0)
        {
            return null;
        }

        int index = GetIndex(name);
        if (index == -1)
        {
            return null;
        }

        return m_items[index];
    }

    void Awake()
    {
        // A null name passes this check, but Register then drops it without adding anything.
        if (m_ignore || m_registration.m_name == string.Empty || m_registration.m_object == null)
        {
            return;
        }

        m_object = m_registration.m_object;
        ObjectRegister.Register(m_registration);
    }

    void OnDestroy()
    {
        // An entry that ReplaceObject handed to another object stays registered.
        if (m_ignore || m_registration.m_name == string.Empty || m_registration.m_object == null || m_registration.m_object != m_object)
        {
            return;
        }

        ObjectRegister.Unregister(m_registration);
    }
}
