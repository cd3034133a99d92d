// Stand-in for UnityEngine's blank assets (Sprite, AudioClip, Material, TextAsset), AudioSource and Resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    // Plays nothing; isPlaying holds for the clip's length (or until Stop when looping).
    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;
        [NonSerialized] double endTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;

        public bool isPlaying
        {
            get { return playing && clip != null && isActiveAndEnabled && (loop || Host.now < endTime); }
        }

        public void Play()
        {
            playing = true;
            endTime = Host.now + (clip != null ? clip.length : 0f);
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public static class Resources
    {
        internal static Dictionary<(Type, string), Object> cache = new Dictionary<(Type, string), Object>();

        // A blank asset named after the path (there is no art); the same one for the same path.
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(GameObject).IsAssignableFrom(typeof(T)) || typeof(Component).IsAssignableFrom(typeof(T))) return null;
            if (!cache.TryGetValue((typeof(T), path), out Object asset))
            {
                asset = (Object)Activator.CreateInstance(typeof(T), true);
                asset.name = path;
                cache[(typeof(T), path)] = asset;
            }
            return (T)asset;
        }

        // Every live object or component of that type, inactive ones included.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.FindObjectsOfType<T>(true);
        }
    }
}
