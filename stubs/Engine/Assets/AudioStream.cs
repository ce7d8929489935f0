// Stand-in for the AudioStream asset: prints the stream it would play.
using System;
using UnityEngine;

namespace AudioStream
{
    public class AudioStreamMinimal : MonoBehaviour
    {
        public string url;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; Console.WriteLine("[stream] play " + url + " volume " + volume); }
        public void Stop() { if (isPlaying) Console.WriteLine("[stream] stop " + url); isPlaying = false; }
    }
}
