// Stand-in for Master Audio (asset-store package, not on this machine): the audio device; logs what starts and stops; muted, it plays nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        static readonly List<string> playing = new List<string>();
        static readonly List<Transform> playingAt = new List<Transform>();

        // Sounds started and not stopped, oldest first (no clips here: a one-shot plays until stopped or reset).
        public static IReadOnlyList<string> Playing
        {
            get { return playing; }
        }

        public static MasterAudio Instance { get; private set; }

        public static bool MixerMuted { get; set; }

        static MasterAudio()
        {
            PlayerLoop.Resetting += () =>
            {
                playing.Clear();
                playingAt.Clear();
                Instance = null;
                MixerMuted = false;
            };
        }

        void Awake()
        {
            Instance = this;
        }

        public static void PlaySoundAndForget(string sType)
        {
            Play(sType, null);
        }

        public static void PlaySound3DAtTransform(string sType, Transform sourceTrans)
        {
            Play(sType, sourceTrans);
        }

        public static void PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans)
        {
            Play(sType, sourceTrans);
        }

        public static void StopAllOfSound(string sType)
        {
            Stop(i => playing[i] == sType);
        }

        public static void StopAllSoundsOfTransform(Transform sourceTrans)
        {
            Stop(i => ReferenceEquals(playingAt[i], sourceTrans));
        }

        /// <summary>
        /// Any name is played here, whereas Master Audio plays only names of sound groups it holds.
        /// </summary>
        static void Play(string sType, Transform at)
        {
            if (MixerMuted)
            {
                return;
            }
            Debug.Log("[MasterAudio] play " + sType + (at != null ? " at " + at.name : ""));
            playing.Add(sType);
            playingAt.Add(at);
        }

        static void Stop(Func<int, bool> match)
        {
            for (int i = playing.Count - 1; i >= 0; i--)
            {
                if (match(i))
                {
                    Debug.Log("[MasterAudio] stop " + playing[i]);
                    playing.RemoveAt(i);
                    playingAt.RemoveAt(i);
                }
            }
        }
    }
}
