// Part of the Unity engine stand-in (stubs/UnityEngine). Stand-in only (not a Unity API): the host's
// part of the engine. The host calls Tick once per frame; a frame runs, in order: the pending Starts,
// Update, the coroutines due, LateUpdate, the coroutines waiting for the end of the frame, the pending
// destroys and a level load asked for during the frame.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static bool s_InTick;

        // Set by Application.Quit.
        public static bool QuitRequested { get; internal set; }

        // Every exception a script threw into the engine (logged and swallowed, as Unity does), in order.
        public static readonly List<Exception> ScriptExceptions = new List<Exception>();

        // When true, an exception a script throws into the engine is rethrown to the caller (for tests).
        public static bool RethrowScriptExceptions { get; set; }

        // Runs one frame of deltaTime unscaled seconds.
        public static void Tick(float deltaTime)
        {
            if (s_InTick) throw new InvalidOperationException("PlayerLoop.Tick called from inside a frame");
            s_InTick = true;
            try
            {
                Time.Advance(deltaTime);
                Lifecycle.RunStarts();
                Lifecycle.RunUpdates(false);
                Coroutines.RunFrame();
                Lifecycle.RunUpdates(true);
                Coroutines.RunEndOfFrame();
                Lifecycle.FlushDestroys();
                Levels.LoadPending();
                Lifecycle.FlushDestroys();
                Lifecycle.Sweep();
            }
            finally
            {
                s_InTick = false;
            }
        }

        // Destroys every object (assets and DontDestroyOnLoad ones too), stops all coroutines and
        // puts time, the level and the Resources cache back to the start.
        public static void Reset()
        {
            Lifecycle.Reset();
            Coroutines.Reset();
            Levels.Reset();
            Resources.Reset();
            Time.Reset();
            ScriptExceptions.Clear();
            QuitRequested = false;
        }

        internal static void OnScriptException(Exception e)
        {
            ScriptExceptions.Add(e);
            if (RethrowScriptExceptions) ExceptionDispatchInfo.Capture(e).Throw();
        }
    }
}
