/*
 * An asset holding the game's sound effect and music clips, which the audio service exposes as its
 * catalog. SetDefaultMusicVolume reads musicVolumes with the same index it uses for a music
 * channel.
 */
using UnityEngine;

namespace Cynevik {

    public class AudioClipCatalog : ScriptableObject {

        public AudioClip chewDonut;
        public AudioClip chopperFly;
        public AudioClip dogCollision;
        public AudioClip dogExtend;
        public AudioClip pant;
        public AudioClip pant2;
        public AudioClip pant3;
        public AudioClip lickIceCream;
        public AudioClip openGate;
        public AudioClip menuStartGame;
        public AudioClip menuBack;
        public AudioClip menuButtonPress;
        public AudioClip exitGame;

        public AudioClip[] music;
        public float[] musicVolumes;
    }
}
