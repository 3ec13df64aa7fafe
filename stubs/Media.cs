// Stand-in for Unity's rendering and audio: Renderer, Material, Texture2D, AudioSource and AudioClip hold what they are given; nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Texture GetTexture(string name)
        {
            return textures.TryGetValue(name, out var texture) ? texture : null;
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }
    }

    public class Renderer : Component
    {
        public Material[] materials = new Material[0];
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;

        public bool isPlaying { get; private set; }

        // Stand-in only: the last clip played with PlayOneShot.
        public AudioClip LastOneShotClip { get; private set; }

        /// <summary>
        /// Nothing plays, so isPlaying stays true until Pause or Stop, where Unity's turns false by
        /// itself once a non-looping clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            LastOneShotClip = clip;
        }
    }
}
