using System;
using System.IO;
using System.Reflection;
using System.Threading;
using DG.Outspoken;
using DG.Outspoken.Core;
using DG.Outspoken.Core.Logging;
using UnityEngine;
using Xunit;

namespace FootballDrama.Tests
{
    /// <summary>Tests that use the engine stand-in or Outspoken (both are process-wide singletons) join this collection,
    /// so that they never run at the same time</summary>
    [CollectionDefinition(Name)]
    public class EngineCollection
    {
        public const string Name = "Engine";
    }

    /// <summary>Resets the engine stand-in and runs its frames</summary>
    public static class Engine
    {
        /// <summary>
        /// OutspokenManager's own host reference, a non-public static property, is overwritten in
        /// Reset.
        /// </summary>
        static readonly PropertyInfo _OutspokenHost = typeof(OutspokenManager).GetProperty("component", BindingFlags.Static | BindingFlags.NonPublic);

        /// <summary>Destroys every object and sets time back to 0, as at app start.
        /// Outspoken's settings and host object live as long as the app, so they are given back as its static constructor made them,
        /// with no project loaded</summary>
        public static void Reset()
        {
            OutspokenManager.Init();
            // The engine reset comes before the host is created, so the new host is not destroyed
            // with everything else.
            EngineLoop.Reset();
            // The data must be loaded before the logger settings below read its options.
            OutspokenData.I = Resources.Load<OutspokenData>(OutspokenData.ResourceId);
            OutspokenManager host = new GameObject("[Outspoken]").AddComponent<OutspokenManager>();
            // Kept across scene loads.
            UnityEngine.Object.DontDestroyOnLoad(host);
            _OutspokenHost.SetValue(null, host);
            Outlogger.enabled = true;
            Outlogger.logLevel = OutspokenData.I.options.logLevel;
            Outlogger.stripHtmlTags = OutspokenData.I.options.stripHtmlTagsFromBuildLogs;
            OutspokenManager.UnloadProject();
            OutspokenManager.ResetFlow();
        }

        /// <summary>Runs frames until done() is TRUE (giving worker threads, like web requests, time to answer).
        /// Returns FALSE if it never happened</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 300)
        {
            // done() is checked before each frame and once more after the last. With maxFrames 0
            // it is checked only once.
            for (int i = 0; i < maxFrames; ++i) {
                if (done()) return true;
                EngineLoop.Step();
                Thread.Sleep(5);
            }
            return done();
        }
    }

    /// <summary>Each test on a machine of its own: PlayerPrefs and the saved game in a folder removed afterwards</summary>
    public abstract class OwnMachine : IDisposable
    {
        /// <summary>
        /// A new folder for every test instance, so no two tests share saved data.
        /// </summary>
        readonly string persistent = Path.Combine(Path.GetTempPath(), "FD-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read at construction and put back in Dispose. If the variable was unset, this is null,
        /// and setting null removes it again.
        /// </summary>
        readonly string previous = Environment.GetEnvironmentVariable("FD_PERSISTENT");

        protected OwnMachine()
        {
            Environment.SetEnvironmentVariable("FD_PERSISTENT", persistent);
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            Environment.SetEnvironmentVariable("FD_PERSISTENT", previous);
            if (Directory.Exists(persistent))
            {
                Directory.Delete(persistent, true);
            }
        }
    }
}
