/*
 * Loads the XACT audio engine and banks, keeps four shared cues, and runs a background loop that
 * updates the engine every 30 ms. The loop keeps the music playing. It runs the motor cue only
 * while a living player exists and pitches it by the player's speed. UnloadContent ends that loop
 * before disposing the audio objects.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using System.Threading;
using RacerGame;

namespace StupidSpaceThing
{
    static class SoundSystem
    {
        static AudioEngine audioEngine;
        public static SoundBank SoundBank;
        static WaveBank waveBank;
        public static Cue music, motor, shot, explode;
        public static bool PlaySound = true;
        static Thread thread;
        public static void Init()
        {
            audioEngine = new AudioEngine(@"Content\Sound\Beta.xgs");
            SoundBank = new SoundBank(audioEngine, @"Content\Sound\Sound Bank.xsb");
            waveBank = new WaveBank(audioEngine, @"Content\Sound\Wave Bank.xwb");

            motor = SoundBank.GetCue("motor_1");
            shot = SoundBank.GetCue("shot");
            explode = SoundBank.GetCue("explode");
            music = SoundBank.GetCue("music");
            thread = new Thread(update);
            thread.Start();
        }
        public static void PlayCue(string cue, AudioListener listener, AudioEmitter emitter)
        {
            if (PlaySound && SoundBank != null)
            {
                try
                {
                    // Any exception from playing the cue is swallowed, so a cue that cannot be
                    // played just stays silent.
                    SoundBank.PlayCue(cue, listener, emitter);
                }
                catch
                {
                }
            }
        }
        private static void update()
        {
            thread.SetProcessorAffinity(new int[] { 5 });
            // The loop runs while the field still holds this thread; UnloadContent clears the
            // field to end the loop.
            while (thread == Thread.CurrentThread)
            {
                if (audioEngine != null && PlaySound)
                {
                    audioEngine.Update();
                    if (!music.IsPlaying)
                    {
                        // A stopped XACT cue cannot be played again, so a fresh one is fetched
                        // from the bank. A cue that has not yet played is simply started.
                        if (music.IsStopped || music.IsStopping)
                            music = SoundBank.GetCue("music");
                        music.Play();
                    }
                    if (Game1.Player != null && !Game1.Player.Entity.Dead)
                    {
                        if (!motor.IsPlaying)
                        {
                            if (motor.IsStopped || motor.IsStopping)
                                motor = SoundBank.GetCue("motor_1");
                            motor.Play();
                        }
                        // Pitch grows with speed to the power 0.3: speed 1 gives 1, and speed 32
                        // gives about 2.83.
                        motor.SetVariable("DopplerPitchScalar", (float)Math.Pow(Game1.Player.Entity.ColObject.LinearVelocity.Length(), 0.3));
                    }
                    else
                        motor.Stop(AudioStopOptions.Immediate);
                }
                Thread.Sleep(30);
            }
        }
        public static void UnloadContent()
        {
            // The thread is ended and waited for before the engine is disposed so the loop never
            // touches disposed audio objects.
            Thread old = thread;
            thread = null;
            old.Join();
            audioEngine.Dispose();
            audioEngine = null;
            SoundBank.Dispose();
            SoundBank = null;
            waveBank.Dispose();

        }
    }
}
