// Stands in for Unity's audio (AudioClip, AudioSource): it plays nothing and keeps the state the game sets.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute;
        public bool isPlaying { get; private set; }
        /// <summary>Not in Unity: the clip last given to PlayOneShot.</summary>
        public AudioClip lastOneShot;
        bool paused;
        public void Play() { isPlaying = true; paused = false; }
        public void Stop() { isPlaying = paused = false; }
        public void Pause() { paused = isPlaying; isPlaying = false; }
        public void UnPause() { if (paused) Play(); }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { lastOneShot = clip; }
    }
}
