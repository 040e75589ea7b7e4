using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using DynamoServices;
using DynamoSimulation.RSA;
using RobotOM;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DynamoSimulation.RSA.Tests
{
    /// <summary>
    /// Does Dynamo's part for the tests: starts RSA behind the evaluation check, names call sites, raises the
    /// graph events. Each test class derives from it, so the shared statics are reset before each test.
    /// </summary>
    public abstract class Graph : IDisposable
    {
        /// <summary>
        /// Prefix for every call site, new for each test instance, so a call site here never
        /// matches trace data left by an earlier test.
        /// </summary>
        private readonly string run = Guid.NewGuid() + "/";
        private Process robot;

        protected Graph()
        {
            // Reset runs before StartRSA, so the core built for this test starts from cleared
            // statics.
            Reset();
            StartRSA();
        }

        /// <summary>What InitRSACore does after its date check.</summary>
        protected static void StartRSA()
        {
            var core = RSACore.RSAInstance;
            // Each step must report success, so a failed start fails the test before any node is
            // made.
            Assert.True((bool)Private("InitRSAApplication").Invoke(core, null));
            Assert.True((bool)Private("InitRSAServers").Invoke(core, null));
            core.SyncRSADataModel = new SyncData();
            core.SyncRSADataModel.FillAll();
            Private("RegisterEvent").Invoke(core, null);
        }

        private static MethodInfo Private(string name)
        {
            return typeof(RSACore).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        private static void Reset()
        {
            RSACore.RSAInstance = null;
            ObjectTracedManager.ObjectsDictionary = new Dictionary<int, Tuple<int, string, object, bool>>();
            ObjectTracedManager.HasChanged = false;
            ObjectTracedManager.ObjectId = 0;
            // Setting the event fields to null drops every handler added by earlier cores;
            // otherwise raising an event would still reach cores of past tests.
            foreach (var name in new[] { "GraphPreExecution", "GraphPostExecution" })
                typeof(ExecutionEvents).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        protected static RobotStructure Structure
        {
            get { return RSACore.RSAInstance.RSAApplication.Project.Structure; }
        }

        /// <summary>Calls a node of the graph at that call site.</summary>
        protected T At<T>(string callSite, Func<T> node)
        {
            // The same callSite within one test maps to the same trace slot, which is how a later
            // run finds the object made earlier.
            TraceUtils.CallSite = run + callSite;
            return node();
        }

        protected static void EndRun()
        {
            ExecutionEvents.RaiseGraphPostExecution();
        }

        protected static void NextRun()
        {
            // Post then Pre ends the current run and opens the next, as between two graph
            // evaluations.
            ExecutionEvents.RaiseGraphPostExecution();
            ExecutionEvents.RaiseGraphPreExecution();
        }

        /// <summary>Starts a placeholder process named robot, which is how RSACore sees RSA running.</summary>
        protected void StartRobot()
        {
            string path = Path.Combine(Path.GetTempPath(), "rsa-" + Guid.NewGuid(), "robot");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The process name comes from the file name, hence the copy named robot; sleep 600
            // keeps it alive for ten minutes.
            File.Copy("/bin/sleep", path);
            robot = Process.Start(path, "600");
        }

        public void Dispose()
        {
            if (robot != null)
            {
                robot.Kill();
                // Wait for exit so the process is gone before the directory holding its file is
                // deleted.
                robot.WaitForExit();
                Directory.Delete(Path.GetDirectoryName(robot.StartInfo.FileName), true);
            }
            // Reset again so handlers and traced objects of this test do not reach the next one.
            Reset();
        }
    }
}
