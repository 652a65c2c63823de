/*
 * Every LateUpdate copies text, anchor, alignment, pixel offset, line spacing and enabled state
 * from a source GUIText, by default the parent's, onto this object's GUIText, and can pin local
 * x/y, a z offset from the source, and scale. LateUpdate picks up changes the source received
 * during Update; without a source it disables itself in play mode but keeps retrying in the
 * editor.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
[ExecuteInEditMode]
public class GUITextMirror : MonoBehaviour
{
	public bool m_useParentForSource = true;
	public GUIText m_source;

	public bool m_offsetOnZ = true;	
	public float m_offsetZ = -0.1f;

	public bool m_lockLocalPos = false;
	public Vector2 m_localPos;

	public bool m_lockLocalScale = true;
	public Vector3 m_localScale = Vector3.one;
	
	GUIText m_thisGUIText;

	void Awake()
	{}
	
	void LateUpdate()
	{
		if( m_thisGUIText == null )
		{
			m_thisGUIText = guiText;			
		}
		
		if( m_source == null && m_useParentForSource && transform.parent != null )
			m_source = transform.parent.guiText;
		
		if( m_source == null)
		{		
			if(Application.isPlaying)
			{
				enabled = false;
			}
			return;
		}

		m_thisGUIText.text = m_source.text;

		m_thisGUIText.anchor = m_source.anchor;
		m_thisGUIText.alignment = m_source.alignment;
		m_thisGUIText.pixelOffset = m_source.pixelOffset;
		m_thisGUIText.lineSpacing = m_source.lineSpacing;
		
		m_thisGUIText.enabled = m_source.enabled;
		
		// An inactive source object hides the mirror even when the source component is enabled.
		if(m_source.gameObject.active == false)
		{
			m_thisGUIText.enabled = false;
		}

		if(m_lockLocalPos)
		{
			Vector3 pos = transform.localPosition;
			if(m_offsetOnZ)
				pos.z = m_source.transform.localPosition.z + m_offsetZ;
			
			pos.x = m_localPos.x;
			pos.y = m_localPos.y;
			
			transform.localPosition = pos;
		}
		
		if(m_lockLocalScale)
		{
			transform.localScale = m_localScale;
		}
	}
}
