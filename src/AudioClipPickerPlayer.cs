using UnityEngine;

/// <summary>
/// Plays a clip of the picker m_audioClipPicker each time it is enabled, on this object's
/// AudioSource when it has one, else on the global sound player.
/// </summary>
public class AudioClipPickerPlayer : MonoBehaviour
{
	public string m_audioClipPicker = string.Empty;

	void OnEnable()
	{
		if (string.IsNullOrEmpty(m_audioClipPicker))
			return;

		if (audio != null)
			BrainsssApplication.PlayAudioClipPicker(m_audioClipPicker, audio);
		else
			BrainsssApplication.PlayAudioClipPicker(m_audioClipPicker);
	}
}
