/*
 * Plays baked keyframe tracks for position, rotation, scale and visibility on its transform,
 * sampled at frameRate. OnEnable in play mode drops empty tracks, disables the component if none
 * remain and shows frame 0. Update turns elapsed time after delay into a fractional frame index,
 * and ApplyFrame samples each track, blending neighbouring keys when smooth is set. At the last
 * frame it can loop through the replay flag or deactivate the object after deactivateDelay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode()]
[AddComponentMenu("GUI/GUIAnimationReader")]
public class GUIAnimationReader : MonoBehaviour
{
	public string path;
	public float frameRate = 30;
	public bool load;
	public int frames;
	public bool smooth = true;
	public float delay;
	public bool replay;
	public bool loop;
	public bool deactiveOnComplete;
	public float deactivateDelay;

	public bool doPositionAnimation = true;
	public List<Vector3> posData;
	
	public bool doRotationAnimation = true;
	public List<Quaternion> rotData;
	
	public bool doScaleAnimation;
	public List<Vector3> scaleData;
	
	public bool doEnabledAnimation;
	public List<bool> enableData;
	
	public bool multiplyScale;
	/// <summary>
	/// Filled in Awake only when doEnabledAnimation is already set at that point; these are the
	/// targets switched by the visibility track.
	/// </summary>
	private List<Renderer> m_renderers;
	private List<Behaviour> m_behaviours;
	
	private Vector3 startScale;
	
	private float startTime;
	
	private bool finished;

	void Awake()
	{
		if ( multiplyScale )
			startScale = this.transform.localScale;
		
		m_renderers = new List<Renderer>();
		m_behaviours = new List<Behaviour>();
		
		if ( doEnabledAnimation )
		{
			Renderer[] rends = this.GetComponentsInChildren<Renderer>();
			GUITexture[] guiTexs = this.GetComponentsInChildren<GUITexture>();
			GUIText[] guiTexts = this.GetComponentsInChildren<GUIText>();
			
			m_renderers.AddRange(rends);
			m_behaviours.AddRange(guiTexs);
			m_behaviours.AddRange(guiTexts);
			
		}
	}
	
	/// <summary>
	/// index is a fractional frame; each active track needs at least frames entries, since the
	/// final frame is read at frames-1.
	/// </summary>
	void ApplyFrame( float index)
	{
		if ( doPositionAnimation && posData != null )
		{
			Vector3 pos = this.transform.localPosition;
			// At or past a track's last key, or with smoothing off, the index is truncated;
			// otherwise keys floor and floor+1 are blended, e.g. index 3.25 mixes keys 3 and 4 at
			// 25%.
			if ( !smooth || index >= posData.Count-1 )
			{
				pos = posData[(int)index];
			}
			else
			{
				int firstIndex = Mathf.FloorToInt(index);
				if ( firstIndex == posData.Count-1 )
				{
					GlobalDebug.Log("issue!");
				}
				
				Vector3 first = posData[firstIndex];
				Vector3 second = posData[firstIndex+1];
				pos = Vector3.Lerp( first, second, (index - firstIndex) );
			}
			this.transform.localPosition = pos;
		}
		
		if ( doRotationAnimation && rotData != null)
		{
			Quaternion rot = this.transform.localRotation;
			if ( !smooth || index >= rotData.Count-1 )
			{
				rot = rotData[(int)index];
			}
			else
			{
				int firstIndex = Mathf.FloorToInt(index);
				if ( firstIndex == rotData.Count-1 )
				{
					GlobalDebug.Log("issue!");
				}
				
				Quaternion first = rotData[firstIndex];
				Quaternion second = rotData[firstIndex+1];
				rot = Quaternion.Lerp( first, second, (index - firstIndex) );
			}
			this.transform.localRotation = rot;
		}
		
		if ( doScaleAnimation && scaleData != null)
		{
			Vector3 scale = this.transform.localScale;
			
			if ( !smooth || index >= scaleData.Count - 1)
			{
				scale = scaleData[(int)index];
			}
			else
			{
				int firstIndex = Mathf.FloorToInt(index);
				if ( firstIndex == scaleData.Count-1 )
				{
					GlobalDebug.Log("issue!");
				}
				
				Vector3 first = scaleData[firstIndex];
				Vector3 second = scaleData[firstIndex+1];
				scale = Vector3.Lerp( first, second, (index - firstIndex) );
			}
			
			// With multiplyScale the track holds factors applied component by component to the
			// scale captured in Awake.
			if ( multiplyScale )
				scale.Scale(startScale);
			this.transform.localScale = scale;
		}
		if ( doEnabledAnimation && enableData != null )
		{
			// Turn off!
			bool visible = true;
			
			// Visibility is never interpolated; the truncated index picks the key.
			visible = enableData[(int)index];

			for ( int i = 0; i < m_renderers.Count; i++)
				m_renderers[i].enabled = visible;
			for ( int i = 0; i < m_behaviours.Count; i++)
				m_behaviours[i].enabled = visible;
		}
		
		
	}

	void OnEnable()
	{
		// In edit mode nothing is reset or pruned, so serialized data and flags stay untouched.
		if ( Application.isPlaying == false )
			return;
		
		finished = false;
		
		// Disable cat if no data!
		if ( posData == null || posData.Count == 0)
			doPositionAnimation = false;
		if ( rotData == null || rotData.Count == 0)
			doRotationAnimation = false;
		if ( scaleData == null || scaleData.Count == 0)
			doScaleAnimation = false;
		if ( enableData == null || enableData.Count == 0)
			doEnabledAnimation = false;

		
		// Disable self if all cats are off.
		if ( !doPositionAnimation && !doRotationAnimation && !doScaleAnimation && !doEnabledAnimation)
		{
			enabled = false;
			return;
		}
		
		// Clean out unused data.
		if ( !doPositionAnimation)
			posData = null;
		if ( !doRotationAnimation)
			rotData = null;
		if ( !doScaleAnimation)
			scaleData = null;
		if ( !doEnabledAnimation)
			enableData = null;
		
		startTime = Time.time;
		
		ApplyFrame(0);
	}

	IEnumerator CompletedDeactivate()
	{
		yield return new WaitForSeconds(deactivateDelay);
		
		this.gameObject.active = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// loop sets replay when a clip finishes, so a looping clip restarts on the following
		// Update.
		if ( replay )
		{
			replay = false;
			startTime = Time.time;
			finished = false;
		}

		if ( finished == true )
			return;

		float diff = Time.time - startTime;
		if ( delay > 0.0f )
		{
			// Nothing is applied while the delay runs, so the frame 0 pose set in OnEnable holds.
			if ( diff - delay < 0.0f )
				return;
			else
				diff -= delay;
		}
		
		
		// Animation is playing
		float lerp = diff * frameRate;
		
		// E.g. frameRate 30 and 0.1 s past the delay give frame 3.0; with frames 30 the clip ends
		// once lerp reaches 29, about 0.97 s in.
		if ( lerp >= frames-1 )
		{
			ApplyFrame(frames-1);
			
			finished = true;
			if ( loop )
				replay = true;
			if ( deactiveOnComplete )
				StartCoroutine(CompletedDeactivate());
		}
		else
		{
			ApplyFrame(lerp);
		}
	}

}
