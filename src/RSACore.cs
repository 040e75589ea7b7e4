/*
 * Keeps one shared connection to the structural analysis application. The first EnsureRSA call
 * starts it through COM, opens a new shell project, caches the node, bar, label, case and result
 * servers, builds and fills a SyncData model, and hooks the Dynamo graph execution events. The
 * pre- and post-execution handlers alternate: each unsubscribes itself and subscribes the other.
 * Before a run the application is switched to non-interactive; after a run, traced objects that
 * are neither flagged nor still used are pruned from ObjectTracedManager. Calculate and
 * CalculateAndSort run the analysis, and Dispose drops the event hooks and resets the singleton.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.DesignScript.Runtime;
using DynamoServices;
using DynamoSimulation.RSA.AnalyticalModel;
using DynamoSimulation.RSA.AnalyticalModel.Loads;
using Microsoft.Win32;
using RobotOM;

namespace DynamoSimulation.RSA
{
    /// <summary>
    /// Reached only through RSAInstance. The private constructor leaves every server field null
    /// until InitRSACore fills them, so any member that reads them needs EnsureRSA to have
    /// succeeded first.
    /// </summary>
    public class RSACore : IDisposable
    {
        [IsVisibleInDynamoLibrary(false)]
        private static RSACore instance;

        /// <summary>
        /// Counts how many times DoGraphPreExecution is currently subscribed. The handlers
        /// unsubscribe exactly this many times, so the handler ends up attached no more than once.
        /// </summary>
        private int GraphPreExecutionCount;
        /// <summary>
        /// Same role as GraphPreExecutionCount, but for DoGraphPostExecution subscriptions.
        /// </summary>
        private int GraphPostExecutionCount;

        public RobotApplication RSAApplication;
        internal RobotProject RSAProject;
        internal RobotStructure RSAStructure;

        internal RobotNodeServer RSANodes;
        internal RobotBarServer RSABars;
        internal RobotLabelServer RSALabels;
        internal RobotCaseServer RSACases;

        internal RobotResultServer RSAResults;
        internal RobotExtremeResultServer RSAExtremeResults;
        internal RobotBarResultServer RSABarResults;
        internal RobotBarForceServer RSABarForces;
        internal IRobotBarStressServer RSABarStresses;
        internal IRobotBarDeflectionServer RSABarDeflections;
        internal IRobotBarDisplacementServer RSABarDisplacements;

        internal RobotNodeResultServer RSANodeResults;
        internal IRobotNodeDisplacementServer RSANodeDisplacements;
        internal IRobotReactionServer RSANodeReactions;

        /// <summary>
        /// Local mirror of the application's model, filled by FillAll during initialization. While
        /// it is null, EnsureRSA runs the whole initialization again.
        /// </summary>
        internal SyncData SyncRSADataModel;

        private RSACore()
        {
        }

        [IsVisibleInDynamoLibrary(false)]
        public static RSACore RSAInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RSACore();
                }
                return instance;
            }
            // The assigned value is ignored and any assignment clears the singleton, so the next
            // get builds a fresh RSACore with all fields null. Dispose relies on this to force a
            // later re-initialization.
            set { instance = null; }
        }

        /// <summary>
        /// The order of steps matters. InitRSAServers reads RSAProject, which InitRSAApplication
        /// sets, and SyncData is filled only once the servers exist. Every failure surfaces as an
        /// exception rather than a false return.
        /// </summary>
        internal bool InitRSACore()
        {
            // Initialization throws for any day after the fixed end date, so every later EnsureRSA
            // call fails the same way.
            DateTime dt = DateTime.Today;
            DateTime endDate = new DateTime(2015, 07, 31);
            if (dt.CompareTo(endDate) > 0)
            {
                throw new Exception("Evaluation period expired, please check for a new version");
            }

            if (!RSAInstance.InitRSAApplication())
            {
                throw new Exception("Hummm ... unexpected error during initialization");
            }

            if (!RSAInstance.InitRSAServers())
            {
                throw new Exception("Hummm ... unexpected error during initialization");
            }

            RSAInstance.SyncRSADataModel = new SyncData();
            RSAInstance.SyncRSADataModel.FillAll();

            RegisterEvent();
            return true;
        }

        /// <summary>
        /// Starts the application through COM, then maximizes it and makes it visible and
        /// interactive before opening a new shell project. Returns false instead of throwing, and
        /// the caller converts that into an exception.
        /// </summary>
        private bool InitRSAApplication()
        {
            RSAInstance.RSAApplication = new RobotApplicationClass();
            if (RSAInstance.RSAApplication == null)
            {
                return false;
            }
            // An application reporting a version below 15.0 is rejected.
            if (RSAInstance.RSAApplication.Version < 15.0)
            {
                return false;
            }

            RSAInstance.RSAApplication.Window.State = IRobotWindowState.I_WS_MAXIMIZE;
            RSAInstance.RSAApplication.Interactive = 1;
            RSAInstance.RSAApplication.Visible = 1;
            RSAInstance.RSAApplication.Project.New(IRobotProjectType.I_PT_SHELL);
            if (RSAInstance.RSAApplication.Project == null)
            {
                return false;
            }
            // If the freshly created project is still inactive, a second New is attempted; the
            // check just below rejects it if that also fails.
            if (RSAInstance.RSAApplication.Project.IsActive == 0)
            {
                RSAInstance.RSAApplication.Project.New(IRobotProjectType.I_PT_SHELL);
            }

            RSAInstance.RSAProject = RSAInstance.RSAApplication.Project;
            if (RSAInstance.RSAProject.IsActive == 0)
            {
                return false;
            }
            // Only shell, 3D truss and building project types are accepted.
            if (RSAInstance.RSAProject.Type != IRobotProjectType.I_PT_SHELL && RSAInstance.RSAProject.Type != IRobotProjectType.I_PT_TRUSS_3D &&
                RSAInstance.RSAProject.Type != IRobotProjectType.I_PT_BUILDING)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Caches the structure, its servers and the nested result servers. Each one is read from
        /// the one cached before it, so the assignments must stay in this order. Any COM exception
        /// turns into a false return.
        /// </summary>
        private bool InitRSAServers()
        {
            try
            {
                RSAInstance.RSAStructure = RSAInstance.RSAProject.Structure;
                RSAInstance.RSANodes = RSAInstance.RSAStructure.Nodes;
                RSAInstance.RSABars = RSAInstance.RSAStructure.Bars;
                RSAInstance.RSALabels = RSAInstance.RSAStructure.Labels;

                RSAInstance.RSACases = RSAInstance.RSAStructure.Cases;

                RSAInstance.RSAResults = RSAInstance.RSAStructure.Results;
                RSAInstance.RSAExtremeResults = RSAInstance.RSAStructure.Results.Extremes;

                RSAInstance.RSABarResults = RSAInstance.RSAResults.Bars;
                RSAInstance.RSABarForces = RSAInstance.RSABarResults.Forces;
                RSAInstance.RSABarStresses = RSAInstance.RSABarResults.Stresses;
                RSAInstance.RSABarDeflections = RSAInstance.RSABarResults.Deflections;
                RSAInstance.RSABarDisplacements = RSAInstance.RSABarResults.Displacements;

                RSAInstance.RSANodeResults = RSAInstance.RSAResults.Nodes;
                RSAInstance.RSANodeDisplacements = RSAInstance.RSANodeResults.Displacements;
                RSAInstance.RSANodeReactions = RSAInstance.RSANodeResults.Reactions;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Ensure RSA applicaiton and model are uses for next node
        /// </summary>
        [IsVisibleInDynamoLibrary(false)]
        public bool EnsureRSA()
        {
            // Initialization runs when either the application handle or the sync model is missing.
            // Both are null after Dispose resets the singleton.
            if (RSAInstance.RSAApplication == null || RSAInstance.SyncRSADataModel == null)
            {
                if (!RSAInstance.InitRSACore())
                {
                    return false;
                }
            }
            return true;
        }

        [IsVisibleInDynamoLibrary(false)]
        public bool IsRSARunning()
        {
            // Counts any running process with this name. Both the post-run cleanup and node
            // disposal use it to decide whether delete calls can be sent.
            Process[] process = Process.GetProcessesByName("robot");
            if (process.Length == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Subscribes both handlers once and sets both counters to 1, keeping the counters equal to
        /// the actual number of subscriptions.
        /// </summary>
        private void RegisterEvent()
        {
            ExecutionEvents.GraphPreExecution += DoGraphPreExecution;
            ExecutionEvents.GraphPostExecution += DoGraphPostExecution;
            RSAInstance.GraphPreExecutionCount = 1;
            RSAInstance.GraphPostExecutionCount = 1;
        }

        /// <summary>
        /// Example with both counters at 1: the pre counter drops to 0 (the handler detaches
        /// itself), the post counter drops to 0 and then goes back to 1 after one fresh
        /// subscription. As a result, post-execution fires exactly once per run.
        /// </summary>
        private void DoGraphPreExecution()
        {
            if (RSAInstance.IsRSARunning() && RSAInstance.RSAApplication != null)
            {
                // Turns off interaction with the application while the graph pushes changes into
                // it.
                RSAInstance.RSAApplication.Interactive = 0;
            }
            for (; RSAInstance.GraphPreExecutionCount > 0; )
            {
                ExecutionEvents.GraphPreExecution -= DoGraphPreExecution;
                RSAInstance.GraphPreExecutionCount--;
            }

            while (RSAInstance.GraphPostExecutionCount > 0)
            {
                ExecutionEvents.GraphPostExecution -= DoGraphPostExecution;
                RSAInstance.GraphPostExecutionCount--;
            }
            ExecutionEvents.GraphPostExecution += DoGraphPostExecution;
            RSAInstance.GraphPostExecutionCount++;
        }

        /// <summary>
        /// Mirror of the pre handler. It detaches every post subscription, leaves pre detached,
        /// then subscribes pre once. After this handler, only DoGraphPreExecution is attached,
        /// counted as 1.
        /// </summary>
        private void DoGraphPostExecution()
        {
            while (RSAInstance.GraphPreExecutionCount > 0)
            {
                ExecutionEvents.GraphPreExecution -= DoGraphPreExecution;
                RSAInstance.GraphPreExecutionCount--;
            }
            while (RSAInstance.GraphPostExecutionCount > 0)
            {
                ExecutionEvents.GraphPostExecution -= DoGraphPostExecution;
                RSAInstance.GraphPostExecutionCount--;
            }
            //we register the event
            ExecutionEvents.GraphPreExecution += DoGraphPreExecution;
            RSAInstance.GraphPreExecutionCount++;
            // Runs only when ObjectTracedManager reports a change. It rebuilds the traced-objects
            // dictionary, keeping only what survives the checks below.
            if (ObjectTracedManager.HasChanged)
            {
                //delete
                Dictionary<int, Tuple<int, string, object, bool>> tmpDic = new Dictionary<int, Tuple<int, string, object, bool>>();
                foreach (var pair in ObjectTracedManager.ObjectsDictionary)
                {
                    Tuple<int, string, object, bool> objTracedState;
                    if (ObjectTracedManager.ObjectsDictionary.TryGetValue(pair.Key, out objTracedState) && objTracedState != null)
                    {
                        // Entries with the flag set are carried over with the flag cleared. An
                        // entry whose flag is not set again before the next pass falls through to
                        // the type checks.
                        if (objTracedState.Item4)
                        {
                            tmpDic.Add(pair.Key, Tuple.Create(objTracedState.Item1, objTracedState.Item2,
                                objTracedState.Item3, false));
                        }
                        else
                        {
                            // An unflagged node still used in the sync model is kept. Otherwise it
                            // is removed from the sync model, and from the application when that
                            // is running.
                            if (pair.Value.Item2 == "Node")
                            {
                                var id = (pair.Value.Item3 as AnalyticalNode).Id;
                                if (!RSAInstance.SyncRSADataModel.IsExistNodeUsed(id))
                                {
                                    if (RSAInstance.IsRSARunning())
                                    {
                                        RSAInstance.RSANodes.Delete(id);
                                    }
                                    RSAInstance.SyncRSADataModel.RemoveSyncNodesbyId(id);
                                }
                                else
                                {
                                    //keep it
                                    tmpDic.Add(pair.Key, Tuple.Create(objTracedState.Item1, objTracedState.Item2,
                                        objTracedState.Item3, false));
                                }
                            }
                            else if (pair.Value.Item2 == "Bar")
                            {
                                // Unflagged bars and loads are kept only if the sync model still
                                // holds their id. If not, they are left out of the new dictionary
                                // and no delete call is sent. Entries of any other type are
                                // dropped.
                                var barId = (pair.Value.Item3 as AnalyticalBar).Id;
                                if (RSAInstance.SyncRSADataModel.IsExistBarUsed(barId))
                                {
                                    //keep it
                                    tmpDic.Add(pair.Key, Tuple.Create(objTracedState.Item1, objTracedState.Item2,
                                        objTracedState.Item3, false));
                                }
                            }
                            else if (pair.Value.Item2 == "PointLoad")
                            {
                                var loadId = (pair.Value.Item3 as PointLoad).Id;
                                if (RSAInstance.SyncRSADataModel.IsExistPointLoadById(loadId))
                                {
                                    //keep it
                                    tmpDic.Add(pair.Key, Tuple.Create(objTracedState.Item1, objTracedState.Item2,
                                        objTracedState.Item3, false));
                                }
                            }
                            else if (pair.Value.Item2 == "UniformLoad")
                            {
                                var uLoadId = (pair.Value.Item3 as UniformLoad).Id;
                                if (RSAInstance.SyncRSADataModel.IsExistUniformLoadById(uLoadId))
                                {
                                    //keep it
                                    tmpDic.Add(pair.Key, Tuple.Create(objTracedState.Item1, objTracedState.Item2,
                                        objTracedState.Item3, false));
                                }
                            }
                        }
                    }
                }
                // Replaces the whole dictionary rather than editing it while it is being
                // enumerated, then clears the change flag so the next run starts clean.
                ObjectTracedManager.ObjectsDictionary = new Dictionary<int, Tuple<int, string, object, bool>>(tmpDic);
                ObjectTracedManager.HasChanged = false;
            }

            // Restores interaction and refreshes the view so the user sees the model as it stands
            // after the run.
            if (RSAInstance.IsRSARunning())
            {
                RSAInstance.RSAApplication.Interactive = 1;
                RSAInstance.RSAApplication.Project.ViewMngr.Refresh();
            }
        }

        /// <summary>
        /// Runs the analysis for the given elements and returns the same list unchanged. Throws on
        /// a null or empty list.
        /// </summary>
        public static List<object> Calculate(List<object> elements)
        {
            if (!RSAInstance.EnsureRSA())
            {
                throw new Exception("Error");
            }

            if (elements == null)
            {
                throw new ArgumentNullException("No elements passed to this node");
            }
            if (elements.Count < 1)
            {
                throw new Exception("No elements passed to this node");
            }

            List<AnalyticalBar> analyticalBars = new List<AnalyticalBar>();
            List<AnalyticalNode> analyticalNodes = new List<AnalyticalNode>();
            // Only AnalyticalNode and AnalyticalBar items are collected. Other element types pass
            // through to the result without being inspected.
            foreach (var e in elements)
            {
                if (e is AnalyticalNode)
                {
                    analyticalNodes.Add(e as AnalyticalNode);
                }
                else if (e is AnalyticalBar)
                {
                    analyticalBars.Add(e as AnalyticalBar);
                }
            }
            bool isAvailable = false;
            // HasLabel returns 0 when a bar has no section or no material label. The first such
            // bar sets isAvailable and stops the scan. Example: with two bars where the second
            // lacks a material, the loop stops at the second bar and the method throws below.
            foreach (var _b in analyticalBars)
            {
                if (RSAInstance.RSAProject.Structure.Bars.Get(_b.Id).HasLabel(IRobotLabelType.I_LT_BAR_SECTION) == 0)
                {
                    isAvailable = true;
                    break;
                }
                if (RSAInstance.RSAProject.Structure.Bars.Get(_b.Id).HasLabel(IRobotLabelType.I_LT_MATERIAL) == 0)
                {
                    isAvailable = true;
                    break;
                }
            }
            if (!isAvailable)
            {
                //when loading these nodes from rvt, the restraint is not checked, start to rise bug in calculating
                foreach (var _n in analyticalNodes)
                {
                    if (RSAInstance.RSAProject.Structure.Nodes.Get(_n.Id).HasLabel(IRobotLabelType.I_LT_SUPPORT) != 0)
                        break;
                }
            }

            // Reached when every bar has both labels, or when no bars were given. Automatic bar
            // merging is turned off and warnings are ignored before the engine calculates.
            if (!isAvailable)
            {
                //turn off AnalysisParams.AutoBarMerging here
                RSAInstance.RSAProject.CalcEngine.AnalysisParams.AutoBarMerging = false;
                RSAInstance.RSAProject.CalcEngine.AnalysisParams.IgnoreWarnings = true;
                RSAInstance.RSAProject.CalcEngine.Calculate();
                return elements;
            }
            // Thrown whenever a bar is missing a section or material label.
            throw new Exception("material or section assigned to bar  or no support defined ");
        }


        /// <summary>
        /// Calculate  and sort the result objects 
        /// </summary>
        /// <param name="elements">Bars, Points, Load Cases, and/or combos</param>
        /// <returns name="analyticalBars">AnalyticalBars unchanged, but with associated result</returns>
        /// <returns name="analyticalNodes">AnalyticalNodes unchanged, but with associated result</returns>
        /// <returns name="loadCases">LoadCases unchanged, but with associated result</returns>
        [MultiReturn(new[] { "analyticalBars", "analyticalNodes", "loadCases" })]
        public static Dictionary<string, object> CalculateAndSort(List<object> elements)
        {
            // Uses the same guards, bar label check and engine settings as Calculate, but also
            // collects LoadCase items and returns the three groups separately.
            if (!RSAInstance.EnsureRSA())
            {
                throw new Exception("Error");
            }

            if (elements == null)
            {
                throw new ArgumentNullException("No elements passed to this node");
            }
            if (elements.Count < 1)
            {
                throw new Exception("No elements passed to this node");
            }

            List<AnalyticalBar> analyticalBars = new List<AnalyticalBar>();
            List<AnalyticalNode> analyticalNodes = new List<AnalyticalNode>();
            List<LoadCase> loadCases = new List<LoadCase>();
            foreach (var e in elements)
            {
                if (e is AnalyticalNode)
                {
                    analyticalNodes.Add(e as AnalyticalNode);
                }
                else if (e is AnalyticalBar)
                {
                    analyticalBars.Add(e as AnalyticalBar);
                }
                else if (e is LoadCase)
                {
                    loadCases.Add(e as LoadCase);
                }
            }
            bool isAvailable = false;
            foreach (var _b in analyticalBars)
            {
                if (RSAInstance.RSAProject.Structure.Bars.Get(_b.Id).HasLabel(IRobotLabelType.I_LT_BAR_SECTION) == 0)
                {
                    isAvailable = true;
                    break;
                }
                if (RSAInstance.RSAProject.Structure.Bars.Get(_b.Id).HasLabel(IRobotLabelType.I_LT_MATERIAL) == 0)
                {
                    isAvailable = true;
                    break;
                }
            }
            if (!isAvailable)
            {
                //when loading these nodes from rvt, the restraint is not checked, start to rise bug in calculating
                foreach (var _n in analyticalNodes)
                {
                    if (RSAInstance.RSAProject.Structure.Nodes.Get(_n.Id).HasLabel(IRobotLabelType.I_LT_SUPPORT) != 0)
                        break;
                }
            }

            if (!isAvailable)
            {
                //turn off AnalysisParams.AutoBarMerging here
                RSAInstance.RSAProject.CalcEngine.AnalysisParams.AutoBarMerging = false;
                RSAInstance.RSAProject.CalcEngine.AnalysisParams.IgnoreWarnings = true;
                RSAInstance.RSAProject.CalcEngine.Calculate();

                // The keys must match the MultiReturn names. Each value is a lazy Cast over the
                // collected list, in input order.
                return new Dictionary<string, object>
                {
                    {"analyticalBars", analyticalBars.Cast<object>()},
                    {"analyticalNodes", analyticalNodes.Cast<object>()},
                    {"loadCases", loadCases.Cast<object>()}
                };
            }
            throw new Exception("material or section assigned to bar  or no support defined ");
        }

        /// <summary>
        /// Also called from AnalyticalNode when its removal leaves the traced-objects dictionary
        /// empty.
        /// </summary>
        [IsVisibleInDynamoLibrary(false)]
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes each handler once, whatever the counters say, then resets the
                // singleton through the setter so the next EnsureRSA initializes again.
                ExecutionEvents.GraphPreExecution -= DoGraphPreExecution;
                ExecutionEvents.GraphPostExecution -= DoGraphPostExecution;
                RSAInstance = null;
            }
        }
    }
}
