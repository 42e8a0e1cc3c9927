// A plain stand-in for the Unity engine, not the engine: assets, logging, random numbers and the
// serialization attribute, with only the members the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Sprite : Object {
    }

    /// <summary>
    /// The assets under a Resources folder, stored by the host under their paths.
    /// </summary>
    public static class Resources {
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Store(string path, Object asset) {
            assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object {
            return assets.GetValueOrDefault(path) as T;
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }

        public static void LogError(object message) {
            Console.WriteLine("ERROR: " + message);
        }
    }

    public static class Random {
        static System.Random generator = new System.Random();

        /// <summary>
        /// A whole number from min up to, not including, max.
        /// </summary>
        public static int Range(int min, int max) {
            return generator.Next(min, max);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute {
    }
}
