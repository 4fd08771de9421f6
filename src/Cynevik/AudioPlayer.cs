/*
 * Wraps the shared audio service with one method per game sound or music action, and takes the
 * clip catalog from that service once in Awake. Music is addressed by index into the service's
 * music channels and into the catalog's volume array. Chewing keeps the source it last started, so
 * the next chew can stop it first.
 */
using UnityEngine;

namespace Cynevik {

    public class AudioPlayer : MonoBehaviour {

        public const int MUSIC_GAMEPLAY = 0;
        public const int MUSIC_SUGAR_RUSH = 1;
        /// <summary>
        /// Matches no channel, so a crossfade to it fades every track out.
        /// </summary>
        public const int MUSIC_NONE = -1;

        Audio audio;
        AudioClipCatalog catalog;

        AudioSource lastChewDonut;

        void Awake()
        {
            audio = Services.audio;
            catalog = audio.catalog;
        }

        public void DogExtend(float delay)
        {
            audio.Play(catalog.dogExtend);
        }

        public void ChewDonut()
        {
            StopLastAndPlay(ref lastChewDonut, catalog.chewDonut, 0.3f, false);
        }

        public void LickIceCream()
        {
            audio.Play(catalog.lickIceCream);
        }

        public void MenuStartGame()
        {
            audio.Play(catalog.menuStartGame);
        }

        public void MenuButtonPress()
        {
            audio.Play(catalog.menuButtonPress);
        }

        public void MenuBack()
        {
            audio.Play(catalog.menuBack);
        }

        public void DogCollision()
        {
            audio.Play(catalog.dogCollision);
        }

        public void ExitGame()
        {
            audio.Play(catalog.exitGame);
        }

        public void PlayMusicFromBeginningWithDefaultVolume(int musicIndex)
        {
            audio.StopMusicCrossfade(); // avoid same music being played twice simultaneously
            // The volume is restored before playing, since MuteAllMusic or SetMusicVolume may have
            // left this channel silent or quieter.
            SetDefaultMusicVolume(musicIndex);
            StopMusic(musicIndex); // if paused music is interrupted and subsequently restarted
            PlayMusic(musicIndex);
        }

        public void PlayMusic(int musicIndex)
        {
            audio.PlayMusic(musicIndex);
        }

        public void StopMusic(int musicIndex)
        {
            audio.musicChannels[musicIndex].Stop();
        }

        public void CrossfadeMusic(int musicIndex, float duration)
        {
            audio.CrossfadeMusic(musicIndex, duration);
        }

        public void SetMusicVolume(int musicIndex, float volume)
        {
            audio.musicChannels[musicIndex].volume = volume;
        }

        /// <summary>
        /// Only the volumes change and the channels keep playing, so a later volume call makes them
        /// audible again.
        /// </summary>
        public void MuteAllMusic()
        {
            for(int i = 0; i < audio.musicChannels.Length; ++i)
                audio.musicChannels[i].volume = 0;
        }

        public void SetDefaultMusicVolume(int musicIndex)
        {
            audio.musicChannels[musicIndex].volume = catalog.musicVolumes[musicIndex];
        }

        /// <summary>
        /// last is passed by ref so the caller's field is replaced with the source that Play
        /// returns.
        /// </summary>
        void StopLastAndPlay(ref AudioSource last, AudioClip sound, float volume, bool loop)
        {
            StopIfPlaying(last, sound);
            last = audio.Play(sound, volume, loop);
        }

        void StopIfPlaying(AudioSource src, AudioClip clip)
        {
            // A null source on the first call is skipped, and a source that now holds another clip
            // is left playing.
            if(src != null && src.clip == clip)
                src.Stop();
        }
    }
}
