// Does Dynamo's part for a small graph: two nodes, a bar between them and its section. Each node of the
// graph is called at its own call site; a node's value is printed, or its error as Dynamo shows a warning.
using System;
using DynamoServices;
using DynamoSimulation.RSA.AnalyticalModel;

class Program
{
    static object Call(string callSite, Func<object> node)
    {
        TraceUtils.CallSite = callSite;
        try
        {
            var value = node();
            Console.WriteLine(callSite + ": " + value);
            return value;
        }
        catch (Exception e)
        {
            Console.WriteLine(callSite + ": Warning: " + e.Message);
            return null;
        }
    }

    static void Main()
    {
        ExecutionEvents.RaiseGraphPreExecution();
        var start = Call("AnalyticalNode.ByCoordinates 1", () => AnalyticalNode.ByCoordinates(0, 0, 0)) as AnalyticalNode;
        var end = Call("AnalyticalNode.ByCoordinates 2", () => AnalyticalNode.ByCoordinates(4, 0, 0)) as AnalyticalNode;
        var bar = Call("AnalyticalBar.ByAnalyticalNodes", () => AnalyticalBar.ByAnalyticalNodes(start, end)) as AnalyticalBar;
        // an instance node whose input is null (its upstream node failed) is not called, as in Dynamo
        if (bar == null)
            Console.WriteLine("AnalyticalBar.SetSectionByName: Warning: input analyticalBar is null");
        else
            Call("AnalyticalBar.SetSectionByName", () => bar.SetSectionByName("IPE 300"));
        ExecutionEvents.RaiseGraphPostExecution();
    }
}
