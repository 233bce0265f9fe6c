/*
 * Plays looping music and one-shot sounds from clips registered by name, through two AudioSources
 * on one object that is made on first use and kept across level loads.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MxAudioManager
{
	private static Dictionary<string, AudioClip> m_clips = new Dictionary<string, AudioClip>();
	private static AudioSource m_music;
	private static AudioSource m_sound;

	public static void Load(AudioClip p_clip)
	{
		// A later clip with the same name replaces the first.
		m_clips[p_clip.name] = p_clip;
	}

	private static void CreateSources()
	{
		if (!m_music)
		{
			GameObject go = new GameObject("MxAudioManager");
			Object.DontDestroyOnLoad(go);
			m_music = go.AddComponent<AudioSource>();
			m_sound = go.AddComponent<AudioSource>();
		}
	}

	public static void SetMusicVolume(float p_volume)
	{
		CreateSources();
		m_music.volume = p_volume;
	}

	public static void PlayMusic(string p_name, int p_delay, bool p_restart)
	{
		CreateSources();
		// Music restarts only when asked, when nothing plays or when the clip differs; unknown
		// names are ignored.
		if (m_clips.ContainsKey(p_name) && (p_restart || !m_music.isPlaying || m_music.clip != m_clips[p_name]))
		{
			m_music.clip = m_clips[p_name];
			m_music.loop = true;
			m_music.Play((ulong)p_delay);
		}
	}

	public static void PlaySound(string p_name)
	{
		CreateSources();
		if (m_clips.ContainsKey(p_name))
		{
			m_sound.PlayOneShot(m_clips[p_name]);
		}
	}
}
