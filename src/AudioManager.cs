/*
 * Plays indexed sound effects through one scene instance and respects a shared mute flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {
#region Variables
	//---------------- Public Properties ---------------
	private static AudioManager m_instance;
	public List<AudioClip> m_sfxList;
	
	public bool muteAudio = false;
	
	public static bool MuteAudio{
		get { return m_instance.muteAudio; }
		set { if(m_instance != null)
			m_instance.muteAudio = value; }
	}
#endregion

	/// <summary>
	/// The first instance becomes the singleton; any later one destroys its own game object.
	/// </summary>
	private void Awake(){
		if(m_instance){
			Destroy(gameObject);
			return;
		}
		m_instance = this;
	}
	
	IEnumerator playDelayedSound(AudioClip clip, float volume, float delay)
	{
		if(delay > 0){
			yield return new WaitForSeconds(delay);
		}
		NGUITools.PlaySound(clip, volume);
		
	}

	public static void PlaySFX(int index, float volume = 1, float delay = 0){
		// An index past the end of the list is ignored. A non-zero delay plays the clip through a
		// coroutine on the singleton that waits first.
		if(!MuteAudio && m_instance.m_sfxList.Count > index){
			if(delay == 0)
				NGUITools.PlaySound(m_instance.m_sfxList[index], volume);
			else
				m_instance.StartCoroutine(m_instance.playDelayedSound(m_instance.m_sfxList[index], volume, delay));
		}
	}
}
