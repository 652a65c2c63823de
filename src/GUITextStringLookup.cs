/*
 * On wake, sets this object's GUIText to the string that StringDef returns for m_stringLookup. The
 * text stays as it is when there is no GUIText, no key or an empty result.
 */
using UnityEngine;

[AddComponentMenu("GUI/Text String Lookup")]
public class GUITextStringLookup : MonoBehaviour
{
    public string m_stringLookup;

    private void Awake()
    {
        if (guiText == null || m_stringLookup == string.Empty)
            return;

        string data = StringDef.GetString(m_stringLookup);

        if (data == string.Empty)
            return;

        // set the text
        guiText.text = data;
    }
}
