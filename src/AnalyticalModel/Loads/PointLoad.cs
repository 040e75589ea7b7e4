/*
 * Creates or reuses a point load in RSA that applies three forces and three moments to a set of
 * analytical nodes within a load case. ByNodes checks its inputs, packs the six components into a
 * list, and passes it to CreateByRSAPointLoad. That method follows the same trace-data pattern as
 * LoadCase, but finds the previous load by its unique object id. Load ids are numbered per load
 * case and shared with uniform loads. For that reason, disposing a load also renumbers the later
 * point and uniform loads in the same case and refreshes the sync data for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Runtime;
using DynamoServices;
using RobotOM;
using System.Xml;

namespace DynamoSimulation.RSA.AnalyticalModel.Loads
{
    [RegisterForTrace]
    public class PointLoad : IDisposable
    {
        private const string RSA_TRACE_ID = "{0459D869-0C72-447F-96D8-08A7FB92214B}-REVIT";


        internal int UniqueId { get; set; }

        public int Id { get; set; }

        public List<AnalyticalNode> AnalyticalNodes { get; set; }

        public LoadCase LoadCase { get; set; }

        /// <summary>
        /// Indices 0–5 hold FX, FY, FZ, MX, MY, MZ in that order, and the six properties below read
        /// and write straight through this list. It starts as six zeros.
        /// </summary>
        internal List<double> Values = new List<double>(new double[6]);
        public double FX
        {
            get { return Values[0]; }
            set { Values[0] = value; }
        }
        public double FY
        {
            get { return Values[1]; }
            set { Values[1] = value; }
        }
        public double FZ
        {
            get { return Values[2]; }
            set { Values[2] = value; }
        }
        public double MX
        {
            get { return Values[3]; }
            set { Values[3] = value; }
        }
        public double MY
        {
            get { return Values[4]; }
            set { Values[4] = value; }
        }
        public double MZ
        {
            get { return Values[5]; }
            set { Values[5] = value; }
        }

        
        [IsVisibleInDynamoLibrary(false)]
        private PointLoad() { }

        [IsVisibleInDynamoLibrary(false)]
        internal PointLoad(List<AnalyticalNode> analyticalNodes, LoadCase loadCase, List<double> values, int id)
        {
            Id = id;
            LoadCase = loadCase;
            AnalyticalNodes = analyticalNodes;
            Values = values;
            FX = values[0];
            FY = values[1];
            FZ = values[2];
            MX = values[3];
            MY = values[4];
            MZ = values[5];
        }

        [IsVisibleInDynamoLibrary(false)]
        private PointLoad(List<AnalyticalNode> analyticalNodes, LoadCase loadCase, List<double> values, int id, int uniqueId)
            : this(analyticalNodes, loadCase, values, id)
        {
            UniqueId = uniqueId;
        }

        /// <summary>
        /// The RSA load id is drawn per case from loadCase.Id, so loadCase must not be null;
        /// ByNodes checks this first.
        /// </summary>
        [IsVisibleInDynamoLibrary(false)]
        private PointLoad(List<AnalyticalNode> analyticalNodes, LoadCase loadCase, List<double> values) : this(analyticalNodes, loadCase, values, RSALoadsUtils.GetNextAvailableRSALoadId(loadCase.Id), ObjectTracedManager.GetNextUnusedObjectId()) { }


        /// <summary>
        /// Constructs a new PointLoad on the given nodes for the given load case
        /// </summary>
        public static PointLoad ByNodes(List<AnalyticalNode> analyticalNodes, LoadCase loadCase, double fx = 0, double fy = 0, double fz = 0, double mx = 0, double my = 0, double mz = 0)
        {
            if (!RSACore.RSAInstance.EnsureRSA())
                throw new Exception("RSA couldn't be initialized");

            if (loadCase == null)
                throw new ArgumentNullException("loadCase is null");

            // Only null is rejected; an empty node list is passed through.
            if (analyticalNodes == null) throw new ArgumentNullException("analyticalNode is null");

           
            // Packed in FX, FY, FZ, MX, MY, MZ order, matching the indices the properties use.
            var loadValues = new List<double>(new double[6]);
            loadValues[0] = fx;
            loadValues[1] = fy;
            loadValues[2] = fz;
            loadValues[3] = mx;
            loadValues[4] = my;
            loadValues[5] = mz;

            return CreateByRSAPointLoad(analyticalNodes, loadCase, loadValues);
        }
        
        private static PointLoad CreateByRSAPointLoad(List<AnalyticalNode> analyticalNodes, LoadCase loadCase, List<double> values)
        {
            PointLoad analyticalPointLoad;
            var objId = TraceUtils.GetTraceData(RSA_TRACE_ID) as SerializeRSAObjectId;

            if (objId == null)
            {
                objId = new SerializeRSAObjectId();
                analyticalPointLoad = new PointLoad(analyticalNodes, loadCase, values);
                ObjectTracedManager.RegisterPointLoad(analyticalPointLoad);
                // Node ids are deduplicated before they go to RSA, keeping first-seen order; for
                // example, nodes with ids [3, 5, 3] are sent as [3, 5].
                RSALoadsUtils.CreatePointLoad(analyticalPointLoad.Id, analyticalPointLoad.AnalyticalNodes.Select(x => x.Id).Distinct().ToList(), analyticalPointLoad.LoadCase.Id, analyticalPointLoad.Values);
                objId.SetPointLoad(analyticalPointLoad);
                TraceUtils.SetTraceData(RSA_TRACE_ID, objId);
            }
            else
            {

                // The lookup uses ObjectUniqueId, whereas LoadCase looks itself up by its RSA id.
                var isAllowToModify = ObjectTracedManager.IsAllowToModifyUIDAndType(objId.ObjectUniqueId, "PointLoad");
                analyticalPointLoad = ObjectTracedManager.GetAnalyticalObjectByUId(objId.ObjectUniqueId) as PointLoad;
                if (analyticalPointLoad != null)
                {
                    // A status of 0 updates in place and 1 may replace the load; any other status
                    // returns the found load unchanged.
                    if (isAllowToModify == 0)
                    {
                        analyticalPointLoad.Update(analyticalNodes, loadCase, values);
                        ObjectTracedManager.RegisterPointLoad(analyticalPointLoad);
                        // RSA is modified only when the sync model reports a difference.
                        if (RSACore.RSAInstance.SyncRSADataModel.IsPointLoadUpdateNeeded(analyticalPointLoad))
                        {
                            RSALoadsUtils.ModifyPointLoad(analyticalPointLoad.Id, analyticalPointLoad.AnalyticalNodes.Select(x => x.Id).Distinct().ToList(), analyticalPointLoad.LoadCase.Id, analyticalPointLoad.Values);
                        }
                    }
                    else if (isAllowToModify == 1)
                    {

                        // Compares the case id, the deduplicated node ids and the six values, and
                        // the comparison depends on order. For example, node ids [3, 5] against
                        // [5, 3] count as different, so a new load is created.
                        if (analyticalPointLoad.LoadCase.Id != loadCase.Id
                            || !analyticalPointLoad.AnalyticalNodes.Select(x => x.Id).Distinct().ToList().SequenceEqual(analyticalNodes.Select(x => x.Id).Distinct().ToList())
                            || !analyticalPointLoad.Values.SequenceEqual(values))
                        {
                            // The replacement takes new ids, and the earlier load is left in
                            // place.
                            analyticalPointLoad = new PointLoad(analyticalNodes, loadCase, values);
                            ObjectTracedManager.RegisterPointLoad(analyticalPointLoad);
                            RSALoadsUtils.CreatePointLoad(analyticalPointLoad.Id, analyticalPointLoad.AnalyticalNodes.Select(x => x.Id).Distinct().ToList(), analyticalPointLoad.LoadCase.Id, analyticalPointLoad.Values);
                        }
                    }
                }
                else
                {
                    analyticalPointLoad = new PointLoad(analyticalNodes, loadCase, values);
                    ObjectTracedManager.RegisterPointLoad(analyticalPointLoad);
                    RSALoadsUtils.CreatePointLoad(analyticalPointLoad.Id,  analyticalPointLoad.AnalyticalNodes.Select(x => x.Id).Distinct().ToList(), analyticalPointLoad.LoadCase.Id, analyticalPointLoad.Values);

                }
                objId.SetPointLoad(analyticalPointLoad);
                TraceUtils.SetTraceData(RSA_TRACE_ID, objId);
            }

            return analyticalPointLoad;
        }

        /// <summary>
        /// Replaces the case, nodes and values by reference, without validation; values needs at
        /// least six entries.
        /// </summary>
        private void Update(List<AnalyticalNode> analyticalNodes, LoadCase loadCase, List<double> values)
        {
            LoadCase = loadCase;
            AnalyticalNodes = analyticalNodes;
            Values = values;
            FX = values[0];
            FY = values[1];
            FZ = values[2];
            MX = values[3];
            MY = values[4];
            MZ = values[5];
        }
        [IsVisibleInDynamoLibrary(false)]
        public void Dispose()
        {
            Dispose(true);

        }

        protected virtual void Dispose(bool disposing)
        {
            // The status is looked up by UniqueId here, unlike LoadCase, which uses its RSA Id.
            if (disposing && ObjectTracedManager.IsAllowToModifyUIDAndType(UniqueId, "PointLoad") == 0)
            {
                RemoveForDispose();
            }
        }

        private void RemoveForDispose()
        {
            ObjectTracedManager.ObjectsDictionary.Remove(UniqueId);

            // Removing the last registered object disposes RSA entirely, skipping the record
            // deletion and the renumbering.
            if (ObjectTracedManager.ObjectsDictionary.Keys.Count == 0)
            {
                RSACore.RSAInstance.Dispose();

            }
            else
            {
                if (RSACore.RSAInstance.IsRSARunning())
                {
                    // The sync entry is removed before the RSA record is deleted. The case is cast
                    // to RobotOM.RobotSimpleCase to reach its Records.
                    RSACore.RSAInstance.SyncRSADataModel.RemoveSyncPointLoadsbyIdAndCaseId(Id, LoadCase.Id);
                    (RSACore.RSAInstance.RSACases.Get(LoadCase.Id) as RobotOM.RobotSimpleCase).Records.Delete(Id);
                    // Keeps the load ids in this case contiguous after the deletion. For example,
                    // deleting id 2 from ids 1–4 turns 3 into 2 and 4 into 3. Each shifted point
                    // load is re-registered, and the point-load sync list is rebuilt from scratch.
                    foreach (var pl in ObjectTracedManager.GetAnalyticalPointLoads())
                    {
                        if (pl.LoadCase.Id == LoadCase.Id && pl.Id > Id)
                        {
                            pl.Id -= 1;
                            ObjectTracedManager.ReorderAndRegisterPointLoad(pl);
                            RSACore.RSAInstance.SyncRSADataModel.SyncPointLoads = new List<SyncPointLoad>();
                            RSACore.RSAInstance.SyncRSADataModel.FillSyncPointLoads();
                        }
                    }
                    // Uniform loads share the same per-case numbering, so those above the deleted
                    // id shift down by one as well.
                    foreach (var ul in ObjectTracedManager.GetAnalyticalUniformLoads())
                    {
                        if (ul.LoadCase.Id == LoadCase.Id && ul.Id > Id)
                        {
                            ul.Id -= 1;
                            ObjectTracedManager.ReorderAndRegisterUniformLoad(ul);
                            RSACore.RSAInstance.SyncRSADataModel.UpdateSyncUniformLoads();
                        }
                    }

                }
            }

        }

        public override string ToString()
        {
            // Lists the node ids separated by spaces and the six components in FX..MZ order.
            return "RSA Load Id: " + Id + " \n  UniqueId: " + UniqueId + " \n Case : " + LoadCase + "\n, Node: " + string.Join(" ", AnalyticalNodes.Select(x => x.Id)) + "\n, Values: (" + FX + ","
                    + FY + "," + FZ + "," + MX + "," + MY + "," + MZ + ")\n)";
        }
    }
}
