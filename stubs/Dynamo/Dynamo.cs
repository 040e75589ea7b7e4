// Stand-in for Dynamo, the visual-programming host that loads DynamoSimulation.RSA as a zero-touch
// library. Only the members the library calls, plus the few a host uses to drive them
// (TraceUtils.CallSite, ExecutionEvents.RaiseGraphPreExecution/RaiseGraphPostExecution,
// Point.ByCoordinates, Line.ByStartPointEndPoint). Not Dynamo's code.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Autodesk.DesignScript.Runtime
{
    /// <summary>Hides (false) a class or member from Dynamo's node library.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class IsVisibleInDynamoLibraryAttribute : Attribute
    {
        public bool Visible { get; private set; }

        public IsVisibleInDynamoLibraryAttribute(bool visible)
        {
            Visible = visible;
        }
    }

    /// <summary>Names the outputs of a node that returns a dictionary.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MultiReturnAttribute : Attribute
    {
        public string[] ReturnKeys { get; private set; }

        public MultiReturnAttribute(string[] returnKeys)
        {
            ReturnKeys = returnKeys;
        }
    }
}

namespace Autodesk.DesignScript.Geometry
{
    public class Point
    {
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public static Point ByCoordinates(double x, double y, double z)
        {
            return new Point { X = x, Y = y, Z = z };
        }
    }

    public class Line
    {
        public Point StartPoint { get; private set; }
        public Point EndPoint { get; private set; }

        public static Line ByStartPointEndPoint(Point startPoint, Point endPoint)
        {
            return new Line { StartPoint = startPoint, EndPoint = endPoint };
        }
    }
}

namespace DynamoServices
{
    /// <summary>Marks a class whose nodes keep trace data between graph runs (element binding).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterForTraceAttribute : Attribute
    {
    }

    /// <summary>
    /// Trace data kept per call site of the graph: a node's next run at the same call site gets back what it
    /// stored on the last one. The host names the call site before it calls a node.
    /// </summary>
    public static class TraceUtils
    {
        private static readonly Dictionary<string, Dictionary<string, ISerializable>> traceData =
            new Dictionary<string, Dictionary<string, ISerializable>>();

        /// <summary>Host side: the call site of the node being called.</summary>
        public static string CallSite = "";

        public static ISerializable GetTraceData(string key)
        {
            Dictionary<string, ISerializable> site;
            ISerializable value;
            if (traceData.TryGetValue(CallSite, out site) && site.TryGetValue(key, out value))
                return value;
            return null;
        }

        public static void SetTraceData(string key, ISerializable value)
        {
            Dictionary<string, ISerializable> site;
            if (!traceData.TryGetValue(CallSite, out site))
            {
                site = new Dictionary<string, ISerializable>();
                traceData[CallSite] = site;
            }
            site[key] = value;
        }
    }

    /// <summary>Events raised by the host at the start and at the end of each graph run.</summary>
    public static class ExecutionEvents
    {
        public static event Action GraphPreExecution;
        public static event Action GraphPostExecution;

        /// <summary>Host side: a graph run starts.</summary>
        public static void RaiseGraphPreExecution()
        {
            var handler = GraphPreExecution;
            if (handler != null) handler();
        }

        /// <summary>Host side: a graph run has ended.</summary>
        public static void RaiseGraphPostExecution()
        {
            var handler = GraphPostExecution;
            if (handler != null) handler();
        }
    }
}
