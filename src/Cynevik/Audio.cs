/*
 * Keeps a persistent audio object that survives scene loads. It holds a pool of four one-shot
 * sound channels and one looping music channel per clip in the catalog loaded from Resources. The
 * sound Play methods take the first idle channel, or return null when all four are busy. Music is
 * started per channel, and volumes are blended by a single crossfade coroutine that a new
 * crossfade replaces.
 */
using UnityEngine;
using System.Collections;

namespace Cynevik {
	public class Audio : MonoBehaviour
	{
		/// <summary>
		/// Every music channel starts at this volume. A crossfade moves channels to their per-clip
		/// catalog volume instead, so after a crossfade the target sits at musicVolumes[i], not
		/// 0.5.
		/// </summary>
		const float MUSIC_MAX_VOLUME = 0.5f;

		[System.NonSerialized] public AudioClipCatalog catalog;
		[System.NonSerialized] public AudioSource[] musicChannels;
		/// <summary>
		/// Entry i belongs to musicChannels[i], so it needs at least as many entries as
		/// catalog.music or the crossfade indexing throws.
		/// </summary>
		float[] musicVolumes;

		AudioSource[] soundChannels;
		/// <summary>
		/// Holds the running crossfade so that starting another one can stop it first.
		/// </summary>
		Coroutine crossfade;
		
		public void Awake()
		{
			catalog = Resources.Load<AudioClipCatalog>("AudioCatalog");

			DontDestroyOnLoad(gameObject);
			
			// ignoreListenerPause keeps these channels audible while AudioListener.pause is set,
			// and dopplerLevel 0 removes any pitch shift from motion.
			soundChannels = new AudioSource[4];
			for (int i = 0; i < soundChannels.Length; i++) { 
				soundChannels[i] = (AudioSource) gameObject.AddComponent(typeof(AudioSource));
				soundChannels[i].ignoreListenerPause = true;
				soundChannels[i].dopplerLevel = 0;
			}
			musicChannels = new AudioSource[catalog.music.Length];
			for(int i = 0; i < musicChannels.Length; i++) {
				musicChannels[i] = (AudioSource) gameObject.AddComponent(typeof(AudioSource));
				musicChannels[i].clip = catalog.music[i];
				musicChannels[i].volume = MUSIC_MAX_VOLUME;
				musicChannels[i].loop = true;
			}
			musicVolumes = catalog.musicVolumes;
		}

		public AudioSource Play(AudioClip sound) { return Play(sound, 1f, false); }
		public AudioSource Play(AudioClip sound, float volume, bool loop)
		{
			// When all four channels are playing, nothing is played and callers get null.
			int freeIndex = FindFreeChannelIndex();
			if (freeIndex < 0) { return null; }

			AudioSource channel = soundChannels[freeIndex];
			channel.clip = sound;
			channel.loop = loop;
			channel.volume = volume;
			channel.Play();
			return channel;
		}

		public AudioSource PlayDelayed(AudioClip sound, float delay, float volume, bool loop)
		{
			int freeIndex = FindFreeChannelIndex();
			if (freeIndex < 0) { return null; }

			AudioSource channel = soundChannels[freeIndex];
			channel.clip = sound;
			channel.loop = loop;
			channel.volume = volume;
			// The clip starts after delay seconds. It is still assigned now, so the channel is
			// tied to this clip from this call on.
			channel.PlayDelayed(delay);
			return channel;
		}
		
		public AudioSource PlayScheduled(AudioClip sound, double time, float volume)
		{
			int freeIndex = FindFreeChannelIndex();
			if (freeIndex < 0) { return null; }

			AudioSource channel = soundChannels[freeIndex];
			channel.clip = sound;
			channel.volume = volume;
			channel.loop = false;
			// PlayScheduled takes an absolute time on the AudioSettings.dspTime clock, not a
			// delay.
			channel.PlayScheduled(time);
			return channel;
		}
		
		/// <summary>
		/// This changes neither the volume nor the other music channels; an index outside the
		/// catalog range throws.
		/// </summary>
		public AudioSource PlayMusic(int musicIndex)
		{
			musicChannels[musicIndex].Play();
			return musicChannels[musicIndex];
		}

		/// <summary>
		/// Returns null when musicIndex matches no channel, though the other channels are still
		/// stopped.
		/// </summary>
		public AudioSource PlayMusicAndStopOthers(int musicIndex)
		{
			AudioSource result = null;
			for (int i = 0; i < musicChannels.Length; i++) {
				var channel = musicChannels[i];
				if (i == musicIndex) { 
					channel.Play();
					result = channel;
				}
				else { channel.Stop(); }
			}
			return result;
		}

		public void CrossfadeMusic(int musicIndex, float duration)
		{
			// Stopping the old fade first keeps two coroutines from writing volumes at once; the
			// new fade starts from whatever mid-fade volumes are left.
			StopMusicCrossfade();
			crossfade = StartCoroutine(DoCrossfadeMusic(musicIndex, duration));
		}

		public void StopMusicCrossfade()
		{
			if (crossfade != null) { StopCoroutine(crossfade); }
		}

		IEnumerator DoCrossfadeMusic(int musicIndex, float duration)
		{
			// Starting volumes are snapshotted so each Lerp runs linearly from them. Example:
			// duration 2 and a channel at 0.5 fading out gives 0.25 at time 1 (t = 0.5).
			float[] currentVolumes = new float[musicChannels.Length];
			for (int i = 0; i < musicChannels.Length; i++) { currentVolumes[i] = musicChannels[i].volume; }
			float time = 0;
			// Only volume changes here; channels are neither started nor stopped, so the target
			// should already be playing. A duration of zero or less skips the loop and snaps
			// straight to the final volumes.
			while (time < duration) {
				for (int i = 0; i < musicChannels.Length; i++) {
					float t = time / duration;
					float maxVolume = musicVolumes[i];
					AudioSource channel = musicChannels[i];
					if(i == musicIndex) { channel.volume = Mathf.Lerp(currentVolumes[i], maxVolume, t); }
					else { channel.volume = Mathf.Lerp(currentVolumes[i], 0, t); }
				}
				yield return null;
				// Time advances after the yield, so the last frame inside the loop has t < 1; the
				// loop below snaps every channel to its exact target.
				time += Time.deltaTime;
			}
			for (int i = 0; i < musicChannels.Length; i++) {
				AudioSource channel = musicChannels[i];
				if(i == musicIndex) { channel.volume = musicVolumes[i]; }
				else {channel.volume = 0; }
			}
			crossfade = null;
		}
		
		/// <summary>
		/// Picks the lowest-indexed idle channel, or -1 when every channel is playing.
		/// </summary>
		int FindFreeChannelIndex() {
			int freeIndex = -1;
			for (int i = 0; i < soundChannels.Length; i++) {
				var channel = soundChannels[i];
				if (!channel.isPlaying) {
					freeIndex = i;
					break;
				}
			}
			return freeIndex;
		}
		
		public int FreeChannelsCount {
			get {
				int result = 0;
				foreach(var a in soundChannels) {
					if(!a.isPlaying) { result++; }
				}
				return result;
			}
		}
	}
}
