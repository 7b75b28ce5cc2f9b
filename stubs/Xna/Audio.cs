// Stand-in for XNA Framework 3.1 (renderer, sound, controller and content pipeline not rebuilt; math and game loop real).
using System;

namespace Microsoft.Xna.Framework.Audio
{
    // Opens no file and makes no sound; every call is safe from any thread.

    public enum AudioStopOptions { Immediate = 1 }

    public class AudioEngine : IDisposable
    {
        public AudioEngine(string settingsFile) { }
        public void Update() { }
        public void Dispose() { }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { }
        public void Dispose() { }
    }

    public class SoundBank
    {
        public SoundBank(AudioEngine audioEngine, string filename) { }
        public Cue GetCue(string name) => new Cue();
        public void PlayCue(string name) { }
        public void PlayCue(string name, AudioListener listener, AudioEmitter emitter) { }
        public void Dispose() { }
    }

    /// <summary>Reports IsPlaying after Play and IsStopped after Stop.</summary>
    public class Cue
    {
        volatile int state; // 0 prepared, 1 playing, 2 stopped
        internal Cue() { }
        public bool IsPlaying => state == 1;
        public bool IsStopped => state == 2;
        public bool IsStopping => false;
        public void Play() => state = 1;
        public void Stop(AudioStopOptions options) => state = 2;
        public void SetVariable(string name, float value) { }
    }

    public class AudioListener
    {
        public Vector3 Forward { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Velocity { get; set; }
    }

    public class AudioEmitter
    {
        public Vector3 Position { get; set; }
        public Vector3 Velocity { get; set; }
    }
}
