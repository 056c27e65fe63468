/*
 * Plays looping background music from a list through one AudioSource, with a static mute flag. The
 * first instance to wake becomes the shared one, and later instances destroy themselves. PlayMusic
 * switches clips only when the index is in range and differs from the current clip, and starts
 * playback unless muted. Update checks every quarter second and pauses or resumes the source to
 * match the flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusicManager : MonoBehaviour
{
	public List<AudioClip> m_musicList = new List<AudioClip>();
	public bool 		muteMusic = false;
	
	private static MusicManager m_instance;
	public static bool MuteAudio
	{
		get
		{
			return m_instance.muteMusic;
		}
		
		set
		{
			// Setting before any instance exists does nothing.
			if (m_instance == null)
			{
				return;
			}
			
			m_instance.muteMusic = value;
			
			// Resumes only when a clip is loaded, so unmuting before PlayMusic stays silent.
			if (value == false && m_instance.musicPlayer.isPlaying == false && m_instance.musicPlayer.clip != null)
			{
				m_instance.musicPlayer.Play();
			}
			else if (value == true && m_instance.musicPlayer.isPlaying == true)
			{
				m_instance.musicPlayer.Pause();
			}
		}
	}
	
	public AudioSource		musicPlayer = null;

	private float			elapsedTime = 0;
	// Use this for initialization
	void Awake() 
	{
		if (m_instance)
		{
			Destroy(gameObject);
			return;
		}
		
		m_instance = this;
		if (musicPlayer != null)
		{
			musicPlayer.playOnAwake = false;
		}
	}
	
	public static void PlayMusic(int musicIndex, float volume = 1.0f)
	{
		if (musicIndex >= m_instance.m_musicList.Count || 
						m_instance.musicPlayer.clip == m_instance.m_musicList[musicIndex])
		{
			Debug.Log("Not setting");
			return;
		}

		m_instance.musicPlayer.clip = m_instance.m_musicList[musicIndex];
		m_instance.musicPlayer.loop = true;
		m_instance.musicPlayer.volume = volume;
		
		if (m_instance.muteMusic)
		{
			return;
		}
		
		m_instance.musicPlayer.Play();
	}
	
	// Update is called once per frame
	void Update () 
	{
		elapsedTime += Time.deltaTime;
		if (elapsedTime > 0.25f && musicPlayer != null  && musicPlayer.clip != null)
		{
			elapsedTime = 0;
			if (MuteAudio && musicPlayer.isPlaying)
			{
				musicPlayer.Pause();
			}
			else if (!MuteAudio && !musicPlayer.isPlaying)
			{
				musicPlayer.Play();
			}
		}
	}
}
