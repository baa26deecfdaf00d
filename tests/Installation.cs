using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Tests
{
    /// <summary>
    /// An installation laid out for a test: a temporary folder with the product's own programs
    /// (scripts that log their calls), and registry values in this test process's private Mono
    /// registry store, with the stand-ins of stubs/ on ComSpec and PATH.
    /// </summary>
    internal sealed class Installation : IDisposable
    {
        public static readonly string Store = Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N"));
        public static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));

        static Installation()
        {
            Directory.CreateDirectory(Store);
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Directory.Delete(Store, true);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Store);
            Environment.SetEnvironmentVariable("ComSpec", Stubs + "/cmd");
            Environment.SetEnvironmentVariable("PATH", Stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        public readonly string Root = Path.Combine(Path.GetTempPath(), "install-" + Guid.NewGuid().ToString("N"));
        readonly List<string> keys = new List<string>();

        public Installation()
        {
            Directory.CreateDirectory(Root);
        }

        /// <summary>Writes an executable script that logs "name arguments" to calls.log.</summary>
        public string Program(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "#!/bin/sh\nprintf '%s\\n' \"$(basename \"$0\") $*\" >> " + Root + "/calls.log\n");
            System.Diagnostics.Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }

        public string[] Calls()
        {
            return File.Exists(Root + "/calls.log") ? File.ReadAllLines(Root + "/calls.log").Select(l => l.TrimEnd()).ToArray() : new string[0];
        }

        public void Set(string key, string name, string value)
        {
            keys.Add(key);
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
            {
                k.SetValue(name, value);
            }
        }

        /// <summary>Whether the key is in the store on disk, as other processes see it.</summary>
        public static bool InStore(string key)
        {
            return Directory.Exists(Store + "/LocalMachine/" + key.Replace('\\', '/').ToLowerInvariant());
        }

        public void Dispose()
        {
            foreach (string key in keys)
                if (InStore(key)) Registry.LocalMachine.DeleteSubKeyTree(key, false);
            Directory.Delete(Root, true);
        }
    }
}
