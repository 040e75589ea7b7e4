/*
 * Reads node reaction results, sending the kind "Force" to the node checks before each read. The
 * min and max methods take mixed element lists and case lists, while the single-node methods take
 * one node and one case.
 */
using System.Collections.Generic;
using System.Linq;

using DynamoSimulation.RSA.AnalyticalModel;
using Autodesk.DesignScript.Runtime;


namespace DynamoSimulation.RSA.RSAResults
{
    /// <summary>
    /// Static-only; the private constructor prevents instances.
    /// </summary>
    public class NodeReactions
    {
        # region Constructors
        private NodeReactions() { }
        # endregion

        # region Methods 
        /// <summary>
        /// Unlike the bar list methods, a null case list is not replaced here and goes to the check
        /// as it is.
        /// </summary>
        public static double GetMaxValue(string name, List<object> elements, List<int> loadCases)
        {
            try
            {
                List<int> ids = new List<int>();
                // Keeps only AnalyticalNode items; here the filter runs inside the try.
                var nodes = elements.OfType<AnalyticalNode>();
                foreach (var node in nodes)
                    ids.Add(node.Id);

                // The check covers every id and case before the extreme is read.
                RSAResultsUtils.CheckResultsMultipleNodes(name, ids, "Force", loadCases);
                return RSAResultsUtils.GetNodesMaxValue(name, ids, loadCases);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Same steps as GetMaxValue, but returns the smallest value.
        /// </summary>
        public static double GetMinValue(string name, List<object> elements, List<int> loadCases)
        {
            try
            {
                List<int> ids = new List<int>();
                var nodes = elements.OfType<AnalyticalNode>();
                foreach (var node in nodes)
                    ids.Add(node.Id);

                RSAResultsUtils.CheckResultsMultipleNodes(name, ids, "Force", loadCases);
                return RSAResultsUtils.GetNodesMinValue(name, ids, loadCases);
            }
            catch 
            { 
                throw; 
            }

        }
        /// <summary>
        /// Checks, then reads one named reaction for a node; the case defaults to 1.
        /// </summary>
        public static double GetValue(string name, AnalyticalNode node, int loadCase = 1)
        {
            try
            {
                RSAResultsUtils.CheckResultsSingleNode(name, node.Id, "Force", loadCase);
                return RSAResultsUtils.GetNodeReactionsResultsValue(name, node.Id, loadCase);
            }
            catch 
            { 
                throw;
            }
        }
        /// <summary>
        /// Output names in the order of the dictionary keys: forces, then moments.
        /// </summary>
        [MultiReturn(new[] { "FX", "FY", "FZ", "MX", "MY", "MZ" })]
        public static Dictionary<string, object> GetValues(AnalyticalNode node, int loadCase = 1)
        {
            try
            {
                // The check uses FX only; the six reads that follow run no check of their own.
                RSAResultsUtils.CheckResultsSingleNode("FX", node.Id, "Force", loadCase);
                return new Dictionary<string, object>{
                    {"FX", RSAResultsUtils.GetNodeReactionsResultsValue("FX", node.Id, loadCase)},
                    {"FY", RSAResultsUtils.GetNodeReactionsResultsValue("FY", node.Id, loadCase)},
                    {"FZ", RSAResultsUtils.GetNodeReactionsResultsValue("FZ", node.Id, loadCase)},
                    {"MX", RSAResultsUtils.GetNodeReactionsResultsValue("MX", node.Id, loadCase)},
                    {"MY", RSAResultsUtils.GetNodeReactionsResultsValue("MY", node.Id, loadCase)},
                    {"MZ", RSAResultsUtils.GetNodeReactionsResultsValue("MZ", node.Id, loadCase)}
                };
            }
            catch 
            { 
                throw;
            }
        }
        # endregion



    }
}
