// Not a Unity name: the stand-in engine's host loop, for the start program and the tests. It runs
// frames with a fixed time step (Start, Update, then coroutines), feeds keys, touches and button
// presses, and resets the engine's state between runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace StandIn
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Exceptions thrown by behaviours and coroutines, which Unity logs and goes on.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        public static float frameTime = 1f / 60f;

        /// <summary>Forgets every object and recorded call, seeds Random and reads prefs from the file.</summary>
        public static void Reset(string prefsFile, int seed)
        {
            objects.Clear();
            coroutines.Clear();
            errors.Clear();
            Services.asked.Clear();
            Services.rewardedVideoReady = true;
            Social.SignOut();
            Input.keysDown.Clear();
            Input.touchList.Clear();
            Time.time = 0f;
            Time.frameCount = 0;
            PlayerPrefs.filePath = prefsFile;
            PlayerPrefs.Reload();
            UnityEngine.Random.InitState(seed);
        }

        public static void Fail(Exception e)
        {
            errors.Add(e);
            Debug.LogError(e);
        }

        /// <summary>Whether a coroutine is still running (waiting or not).</summary>
        public static bool Busy => coroutines.Any(c => !c.done);

        private static bool Downloading => coroutines.Any(c => !c.done && c.WaitsOnDownload);

        public static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = frameTime;
            Time.time += frameTime;

            List<MonoBehaviour> live = objects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in live.Where(b => b.HasUpdate && b.gameObject.activeInHierarchy && b.enabled))
                b.Call("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.Ready)
                    c.Step();
            }
            coroutines.RemoveAll(c => c.done);

            Input.keysDown.Clear();
            Input.touchList.Clear();
        }

        public static void RunSeconds(float seconds)
        {
            for (int frames = (int)Math.Round(seconds / frameTime); frames > 0; frames--)
                Frame();
        }

        /// <summary>
        /// Runs one frame, then frames until no coroutine is left, or for at most maxSeconds of game
        /// time while some coroutine waits on something other than a download; a download is
        /// waited for.
        /// </summary>
        public static void RunUntilIdle(float maxSeconds = 10f)
        {
            float end = Time.time + maxSeconds;
            do
            {
                if (Downloading)
                    Thread.Sleep(1);
                Frame();
            }
            while (Busy && (Time.time < end || Downloading));
        }

        public static void PressKey(KeyCode key)
        {
            Input.keysDown.Add(key);
            Frame();
        }

        public static void Touch(TouchPhase phase, Vector2 position)
        {
            Input.touchList.Add(new Touch { phase = phase, position = position });
            Frame();
        }

        /// <summary>Presses a button as a player would: only an active, interactable one reacts.</summary>
        public static void Click(Button button)
        {
            if (button.gameObject.activeInHierarchy && button.enabled && button.interactable)
                button.onClick.Invoke();
        }
    }
}
