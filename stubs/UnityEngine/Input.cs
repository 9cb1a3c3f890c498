// Stand-in for the Unity engine (no engine on this machine): keyboard Input; the host presses keys with Input.Press and lets them go with Input.Release.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Space = 32, LeftShift = 304 }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        static Input()
        {
            PlayerLoop.FrameUpdate += NextFrame;
            PlayerLoop.Resetting += () => { down.Clear(); held.Clear(); up.Clear(); };
        }

        // The key is down in the next frame and held until it is let go; it is up in the frame after that.
        public static void Press(KeyCode key)
        {
            down.Add(key);
            held.Add(key);
        }

        public static void Release(KeyCode key)
        {
            held.Remove(key);
            up.Add(key);
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        static void NextFrame()
        {
            up.Clear();
            down.Clear();
        }
    }
}
