using System;
using System.IO;
using Transfer.Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Engine state is global.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Transfer.Tests
{
    /// <summary>
    /// Each test starts from an empty scene.
    /// </summary>
    public abstract class Scene
    {
        protected Scene()
        {
            foreach (GameObject o in Object.FindObjectsOfType<GameObject>())
            {
                Object.DestroyImmediate(o);
            }
        }

        /// <summary>
        /// Runs the example on the commands, as a user types them, and returns what it printed;
        /// its level stays loaded.
        /// </summary>
        protected static string Play(params string[] commands)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Program.Run(new StringReader(string.Join("\n", commands)));
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>
        /// The status lines of an example's output, the first one printed before any command.
        /// </summary>
        protected static string[] Status(string output)
        {
            return Array.FindAll(output.Split('\n'), line => line.StartsWith("frame"));
        }

        protected static T Find<T>(string name)
        {
            return GameObject.Find(name).GetComponent<T>();
        }
    }
}
