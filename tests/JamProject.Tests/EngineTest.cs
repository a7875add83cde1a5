/*
 * xUnit creates one instance per test, so the constructor and Dispose bracket each test with
 * EngineHost.Reset and a uniquely named temporary folder for PlayerPrefs, deleted afterwards; Set
 * and Get reach instance fields by name through reflection.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-in engine keeps global state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JamProject.Tests
{
    /// <summary>
    /// Gives each test an empty world and its own PlayerPrefs file.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        /// <summary>
        /// Nothing here creates the folder, hence the existence check in Dispose.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jam-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            EngineHost.Reset();
            EngineHost.PlayerPrefsPath = Path.Combine(_folder, "prefs.json");
        }

        public void Dispose()
        {
            EngineHost.Reset();
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        protected static void Set(object target, string field, object value)
        {
            FieldInfo info = null;
            // Type.GetField with these flags does not return private fields declared on a base
            // class, so the loop climbs BaseType until one is found.
            for (Type type = target.GetType(); info == null && type != null; type = type.BaseType)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }

            info.SetValue(target, value);
        }

        protected static T Get<T>(object target, string field)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    // The cast unboxes, so for a value-type field T must be that exact type or
                    // object.
                    return (T)info.GetValue(target);
                }
            }

            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
