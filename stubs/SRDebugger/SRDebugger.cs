// Stand-in for SRDebugger (asset-store package, not on this machine): settings, the service manager and the console service.
using System;
using System.Collections.Generic;
using SRDebugger.Services;
using SRF.Service;
using UnityEngine;

namespace SRDebugger
{
    public class Settings
    {
        public static Settings Instance { get; } = new Settings();

        /// <summary>
        /// Fixed to true here; in SRDebugger this is a setting that can be switched off.
        /// </summary>
        public bool IsEnabled { get { return true; } }
    }

    public class ConsoleEntry
    {
        public string Message;
    }
}

namespace SRDebugger.Services
{
    public interface IConsoleService
    {
        IReadOnlyList<ConsoleEntry> AllEntries { get; }
    }

    public class StandardConsoleService : IConsoleService, IDisposable
    {
        private readonly List<ConsoleEntry> entries = new List<ConsoleEntry>();

        public StandardConsoleService()
        {
            Application.logMessageReceived += OnLog;
        }

        public IReadOnlyList<ConsoleEntry> AllEntries { get { return entries; } }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            // Only the message is kept here; SRDebugger's ConsoleEntry also records the log type
            // and the stack trace.
            entries.Add(new ConsoleEntry { Message = condition });
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
        }
    }
}

namespace SRF.Service
{
    public static class SRServiceManager
    {
        private static readonly Dictionary<Type, Type> implementations = new Dictionary<Type, Type>
        {
            { typeof(IConsoleService), typeof(StandardConsoleService) },
        };
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        static SRServiceManager()
        {
            PlayerLoop.Resetting += () =>
            {
                foreach (object service in services.Values)
                {
                    (service as IDisposable)?.Dispose();
                }
                services.Clear();
                SRDebug.IsInitialized = false;
            };
        }

        public static T GetService<T>() where T : class
        {
            object service;
            if (!services.TryGetValue(typeof(T), out service))
            {
                service = Activator.CreateInstance(implementations[typeof(T)]);
                services.Add(typeof(T), service);
            }
            return (T)service;
        }
    }
}

public static class SRDebug
{
    public static bool IsInitialized { get; internal set; }

    public static void Init()
    {
        SRServiceManager.GetService<IConsoleService>();
        IsInitialized = true;
    }
}
