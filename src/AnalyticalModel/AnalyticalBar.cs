/*
 * Wraps an RSA bar as a graph object that keeps its identity across re-executions. Factory methods
 * read a SerializeRSAObjectId from trace data under RSA_TRACE_ID to decide whether to reuse,
 * update or create the bar and its end nodes. Bars and nodes are registered in ObjectTracedManager
 * and mirrored into RSA through RSABarsUtils and RSANodesUtils, while SyncRSADataModel is used to
 * find existing RSA objects and to skip Modify calls when nothing changed. Each factory ends by
 * storing the resulting bar back into trace data, so the next run finds it. Attribute setters
 * delegate to AnalyticalAttributes once EnsureRSA succeeds, and Dispose removes the bar and, where
 * permitted, its end nodes.
 */
using System;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using DynamoServices;

namespace DynamoSimulation.RSA.AnalyticalModel
{
    /// <summary>
    /// Opts the class into Dynamo's element binding, which is what lets the factories read back the
    /// SerializeRSAObjectId stored by an earlier run of the same call.
    /// </summary>
    [RegisterForTraceAttribute]
    public class AnalyticalBar: IDisposable
    {
        #region Fields

        /// <summary>
        /// Key for this class's trace data slot. Every GetTraceData and SetTraceData call here uses
        /// it, so changing it orphans data stored by earlier runs.
        /// </summary>
        const string RSA_TRACE_ID = "{0459D869-0C72-447F-96D8-08A7FB92214B}-REVIT";
        #endregion

        /// <summary>
        /// Registry key in ObjectTracedManager, separate from the RSA Id. ObjectsDictionary entries
        /// are removed by this value, and the GetAnalyticalBarByUId lookups use it.
        /// </summary>
        internal int UniqueId { get; set; }
        /// <summary>
        /// RSA bar number passed to RSABarsUtils, to RSAAttributesUtils and to the
        /// IsAllowToModifyByRSAIdAndType checks.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Start analytical node of the bar
        /// </summary>
        public AnalyticalNode StartNode { get; set; }
        /// <summary>
        /// End analytical node of the bar
        /// </summary>
        public AnalyticalNode EndNode { get; set; }

        [IsVisibleInDynamoLibrary(false)]
        private AnalyticalBar() { }

        /// <summary>
        /// Leaves UniqueId at its default of 0; only the private overloads assign one.
        /// </summary>
        [IsVisibleInDynamoLibrary(false)]
        internal AnalyticalBar(AnalyticalNode startNode, AnalyticalNode endNode, int id)
        {
            this.StartNode = startNode;
            this.EndNode = endNode;

            this.Id = id;
        }


        [IsVisibleInDynamoLibrary(false)]
        private AnalyticalBar(AnalyticalNode startNode, AnalyticalNode endNode, int id, int uniqueId)
        {
            this.StartNode = startNode;
            this.EndNode = endNode;
            this.Id = id;
            this.UniqueId = uniqueId;
        }
      
        /// <summary>
        /// Constructor for brand-new bars: it reserves the next free RSA bar number and the next
        /// unused registry id. Each new bar therefore has both before RegisterBar or
        /// RSABarsUtils.Create run.
        /// </summary>
        [IsVisibleInDynamoLibrary(false)]
        private AnalyticalBar(AnalyticalNode startNode, AnalyticalNode endNode)
            : this(startNode, endNode, RSABarsUtils.GetNextAvailableRSABarId(), ObjectTracedManager.GetNextUnusedObjectId())
        { }

        /// <summary>
        /// Rebinds the end nodes in memory only. The factories follow it with RegisterBar and, if
        /// the sync model reports a change, RSABarsUtils.Modify to push the change to RSA.
        /// </summary>
        private void Update(AnalyticalNode start, AnalyticalNode end)
        {
            this.StartNode = start;
            this.EndNode = end;
        }

        /// <summary>
        /// Factory behind ByAnalyticalNodes. On a first run (no trace data) it looks for an RSA bar
        /// with these node ids in start-to-end order only, reusing that bar or creating one. On
        /// later runs it reconciles the bar recorded in trace data.
        /// </summary>
        private static AnalyticalBar CreateByRSANodesIds(int startNodeId, int endNodeId)
        {
            AnalyticalBar analyticalBar = null;
            // Nodes are resolved from their RSA ids: to the registered node objects, or to fresh
            // wrappers read from SyncRSADataModel when an id is not registered yet.
            AnalyticalNode startNode = AnalyticalNodeBasedOnExistingRSANode(startNodeId);
            AnalyticalNode endNode = AnalyticalNodeBasedOnExistingRSANode(endNodeId);
            
            SerializeRSAObjectId serializeId =
              TraceUtils.GetTraceData(RSA_TRACE_ID) as SerializeRSAObjectId;

            // Null trace data means this call has no bar from an earlier run, so the lookup is by
            // node ids against the synced RSA model.
            if (serializeId == null)
            {
                serializeId = new SerializeRSAObjectId();

                int barId = RSACore.RSAInstance.SyncRSADataModel.FindBarIdInSyncBarsByNodesIds(startNode.Id, endNode.Id);
                // -1 is the not-found result. For example, nodes 3 and 7 with no bar 3->7 in the
                // sync model produce a new bar with the next free RSA id.
                if (barId == -1)
                {
                    analyticalBar = new AnalyticalBar(startNode, endNode);
                    ObjectTracedManager.RegisterBar(analyticalBar);
                    RSABarsUtils.Create(analyticalBar.Id, analyticalBar.StartNode.Id, analyticalBar.EndNode.Id);
                }
                else
                {
                    analyticalBar = AnalyticalBarBasedOnExistingRSABar(barId);
                    ObjectTracedManager.RegisterBar(analyticalBar);
                    // Modify is sent only when the sync model reports a difference, which avoids a
                    // redundant RSA write for an unchanged bar.
                    if (RSACore.RSAInstance.SyncRSADataModel.IsBarUpdateNeeded(analyticalBar))
                        RSABarsUtils.Modify(analyticalBar.Id, analyticalBar.StartNode.Id, analyticalBar.EndNode.Id);
                }
                // Trace data is written on both paths. Without it, the next run would take the
                // first-run branch again and search or create anew.
                serializeId.SetBar(analyticalBar); //we will need this data on Update
                TraceUtils.SetTraceData(RSA_TRACE_ID, serializeId);
            }
            else
            {
               // The result decides how the stored bar is treated. 0 updates it in place. 1 keeps
               // it only if its nodes compare equal (==) to the resolved ones, and otherwise
               // creates a new bar. Any other value returns the stored bar unchanged.
               int isAllowToModifyResult = ObjectTracedManager.IsAllowToModifyByRSAIdAndType(serializeId.ObjectId, "Bar");

                // If the registry has no bar for the stored RSA id, a new bar is created below,
                // whatever the modify result.
                analyticalBar = ObjectTracedManager.GetAnalyticalBarByRSAId(serializeId.ObjectId);
                if (analyticalBar != null)
                {
                    if (isAllowToModifyResult == 0)
                    {
                        analyticalBar.Update(startNode, endNode);
                        ObjectTracedManager.RegisterBar(analyticalBar);

                        if (RSACore.RSAInstance.SyncRSADataModel.IsBarUpdateNeeded(analyticalBar))
                            RSABarsUtils.Modify(analyticalBar.Id, startNode.Id, endNode.Id);
                    }
                    else if(isAllowToModifyResult == 1)
                    {
                        //Check if bar has the same nodes ids
                        if (!(analyticalBar.StartNode == startNode && analyticalBar.EndNode == endNode))
                        {
                            analyticalBar = new AnalyticalBar(startNode, endNode);
                            ObjectTracedManager.RegisterBar(analyticalBar);
                            RSABarsUtils.Create(analyticalBar.Id, startNode.Id, endNode.Id);
                        }
                    }
                }
                else
                {
                    analyticalBar = new AnalyticalBar(startNode, endNode);
                    ObjectTracedManager.RegisterBar(analyticalBar);
                    RSABarsUtils.Create(analyticalBar.Id, startNode.Id, endNode.Id);
                }
                serializeId.SetBar(analyticalBar); //we will need this data on Update
                TraceUtils.SetTraceData(RSA_TRACE_ID, serializeId);
            }
         
            return analyticalBar;
        }

        /// <summary>
        /// Factory behind ByPoints and ByLine. A first run creates or reuses nodes at the two
        /// points and then the bar. Later runs resolve each end node separately, preferring an RSA
        /// node already at the point, then the node of the bar stored in trace data, and finally
        /// reconcile the bar itself.
        /// </summary>
        private static AnalyticalBar CreateByGeometricalPoints(Autodesk.DesignScript.Geometry.Point startPoint, Autodesk.DesignScript.Geometry.Point endPoint)
        {
            AnalyticalBar analyticalBar = null;
            var serializeId =
              TraceUtils.GetTraceData(RSA_TRACE_ID) as SerializeRSAObjectId;
            AnalyticalNode startNode, endNode;
            // First run: CreateNewAnalyticalNode matches each point against existing RSA nodes,
            // and CreateNewAnalyticalBar records the bar in serializeId before it is stored.
            if (serializeId == null)
            {
                serializeId = new SerializeRSAObjectId();

                startNode = CreateNewAnalyticalNode(startPoint);
                endNode = CreateNewAnalyticalNode(endPoint);

                analyticalBar = CreateNewAnalyticalBar(startNode, endNode, serializeId);

                TraceUtils.SetTraceData(RSA_TRACE_ID, serializeId);
            }
            else
            {
                //Analytical Node creation
                int analyticalStartNodeId = RSANodesUtils.GetRSANodeIdByPointFromSyncNodes(startPoint);
                // -1 marks that no modify check was made for this end; it stays -1 when the node
                // is found nowhere and is newly created.
                int isAllowToModifyStartNodeResult = -1;
                // No RSA node sits at the point, so the start node of the previously traced bar is
                // fetched by its UniqueId, to be moved to the new point rather than left behind.
                if (analyticalStartNodeId == -1)
                {
                    AnalyticalBar bar = ObjectTracedManager.GetAnalyticalBarByUId(serializeId.ObjectUniqueId);
                    if (bar != null)
                        startNode = ObjectTracedManager.GetAnalyticalNodeByUId(bar.StartNode.UniqueId);
                    else
                        startNode = null;

                    // There is neither a node at the point nor a traced node, so a new RSA node is
                    // created at the point.
                    if (startNode == null)
                    {
                        startNode = new AnalyticalNode(startPoint);
                        ObjectTracedManager.RegisterNode(startNode);
                        RSANodesUtils.Create(startNode.Id, startNode.X, startNode.Y, startNode.Z);
                    }
                    else
                    {
                        // 0 moves the traced node to the new point and writes it to RSA only if
                        // the sync model sees a change. 1 leaves the traced node alone and creates
                        // a new one at the point. Any other value keeps the traced node at its old
                        // coordinates.
                        isAllowToModifyStartNodeResult = ObjectTracedManager.IsAllowToModifyByRSAIdAndType(ObjectTracedManager.GetAnalyticalBarByUId(serializeId.ObjectUniqueId).StartNode.Id, "Node");
                        if (isAllowToModifyStartNodeResult == 0)
                        {
                            startNode.UpdateCoordinates(startPoint);
                            ObjectTracedManager.RegisterNode(startNode);
                            if (RSACore.RSAInstance.SyncRSADataModel.IsNodeUpdateNeeded(startNode))
                                RSANodesUtils.Modify(startNode.Id, startNode.X, startNode.Y, startNode.Z);
                        }
                        else if(isAllowToModifyStartNodeResult == 1)
                        {
                            startNode = new AnalyticalNode(startPoint);
                            ObjectTracedManager.RegisterNode(startNode);
                            RSANodesUtils.Create(startNode.Id, startNode.X, startNode.Y, startNode.Z);
                        }
                    }
                }
                else
                {
                    // An RSA node already occupies the point, so its registered wrapper is reused.
                    // If the registry has no wrapper for that RSA id, a new node is created at the
                    // point.
                    startNode = ObjectTracedManager.GetAnalyticalNodeByRSAId(analyticalStartNodeId);

                    if (startNode == null)
                    {
                        startNode = new AnalyticalNode(startPoint);
                        ObjectTracedManager.RegisterNode(startNode);
                        RSANodesUtils.Create(startNode.Id, startNode.X, startNode.Y, startNode.Z);
                    }
                    else
                    {
                        // Here only result 0 has an effect, refreshing coordinates. Any other
                        // value reuses the node as it is, and no branch here creates a new node.
                        isAllowToModifyStartNodeResult = ObjectTracedManager.IsAllowToModifyByRSAIdAndType(startNode.Id, "Node");
                        if (isAllowToModifyStartNodeResult == 0)
                        {
                            startNode.UpdateCoordinates(startPoint);
                            ObjectTracedManager.RegisterNode(startNode);
                            if (RSACore.RSAInstance.SyncRSADataModel.IsNodeUpdateNeeded(startNode))
                                RSANodesUtils.Modify(startNode.Id, startNode.X, startNode.Y, startNode.Z);
                        }
                    }
                }

                
                // The end node goes through the same resolution as the start node, using the
                // traced bar's EndNode as the fallback.
                int analyticalEndNodeId = RSANodesUtils.GetRSANodeIdByPointFromSyncNodes(endPoint);
                int isAllowToModifyEndNodeResult = -1;
                if (analyticalEndNodeId == -1)
                {
                    AnalyticalBar bar = ObjectTracedManager.GetAnalyticalBarByUId(serializeId.ObjectUniqueId);
                    if (bar != null)
                        endNode = ObjectTracedManager.GetAnalyticalNodeByUId(bar.EndNode.UniqueId);
                    else
                        endNode = null;

                    if (endNode == null)
                    {
                        endNode = new AnalyticalNode(endPoint);
                        ObjectTracedManager.RegisterNode(endNode);
                        RSANodesUtils.Create(endNode.Id, endNode.X, endNode.Y, endNode.Z);
                    }
                    else
                    {
                        isAllowToModifyEndNodeResult = ObjectTracedManager.IsAllowToModifyByRSAIdAndType(ObjectTracedManager.GetAnalyticalBarByUId(serializeId.ObjectUniqueId).EndNode.Id, "Node");
                        if (isAllowToModifyEndNodeResult == 0)
                        {
                            endNode.UpdateCoordinates(endPoint);
                            ObjectTracedManager.RegisterNode(endNode);
                            if (RSACore.RSAInstance.SyncRSADataModel.IsNodeUpdateNeeded(endNode))
                                RSANodesUtils.Modify(endNode.Id, endNode.X, endNode.Y, endNode.Z);
                        }
                        else if(isAllowToModifyEndNodeResult == 1)
                        {
                            endNode = new AnalyticalNode(endPoint);
                            ObjectTracedManager.RegisterNode(endNode);
                            RSANodesUtils.Create(endNode.Id, endNode.X, endNode.Y, endNode.Z);
                        }
                    }
                }
                else
                {
                    endNode = ObjectTracedManager.GetAnalyticalNodeByRSAId(analyticalEndNodeId);
                    
                    if (endNode == null)
                    {
                        endNode = new AnalyticalNode(endPoint);
                        ObjectTracedManager.RegisterNode(endNode);
                        RSANodesUtils.Create(endNode.Id, endNode.X, endNode.Y, endNode.Z);
                    }
                    else
                    {
                        isAllowToModifyEndNodeResult = ObjectTracedManager.IsAllowToModifyByRSAIdAndType(endNode.Id, "Node");
                        if (isAllowToModifyEndNodeResult == 0)
                        {
                            endNode.UpdateCoordinates(endPoint);
                            ObjectTracedManager.RegisterNode(endNode);
                            if (RSACore.RSAInstance.SyncRSADataModel.IsNodeUpdateNeeded(endNode))
                                RSANodesUtils.Modify(endNode.Id, endNode.X, endNode.Y, endNode.Z);
                        }
                    }
                }
                // The bar is reconciled through the RSA id stored in trace data, with the same
                // 0/1/other handling as CreateByRSANodesIds. Here, though, nodes are compared by
                // Id.
                int isAllowToModifyBarResult = ObjectTracedManager.IsAllowToModifyByRSAIdAndType(serializeId.ObjectId, "Bar");

                analyticalBar = ObjectTracedManager.GetAnalyticalBarByRSAId(serializeId.ObjectId);
                    if (analyticalBar != null)
                    {
                        if (isAllowToModifyBarResult == 0)
                        {
                            analyticalBar.Update(startNode, endNode);
                            ObjectTracedManager.RegisterBar(analyticalBar);

                            if (RSACore.RSAInstance.SyncRSADataModel.IsBarUpdateNeeded(analyticalBar))
                                RSABarsUtils.Modify(analyticalBar.Id, startNode.Id, endNode.Id);
                        }
                        else if (isAllowToModifyBarResult == 1)
                        {
                            //Check if bar has the same nodes ids
                            if (!(analyticalBar.StartNode.Id == startNode.Id && analyticalBar.EndNode.Id == endNode.Id))
                            {
                                analyticalBar = new AnalyticalBar(startNode, endNode);
                                ObjectTracedManager.RegisterBar(analyticalBar);
                                RSABarsUtils.Create(analyticalBar.Id, startNode.Id, endNode.Id);
                            }
                        }
                    }
                    else
                    {
                        analyticalBar = new AnalyticalBar(startNode, endNode);
                        ObjectTracedManager.RegisterBar(analyticalBar);
                        RSABarsUtils.Create(analyticalBar.Id, startNode.Id, endNode.Id);
                    }
                    // A fresh SerializeRSAObjectId replaces the one read, so only the resolved bar
                    // is recorded for the next run.
                    serializeId = new SerializeRSAObjectId();
                    serializeId.SetBar(analyticalBar); //we will need this data on Update
                    TraceUtils.SetTraceData(RSA_TRACE_ID, serializeId);
            }
            return analyticalBar;
        }



        /// <summary>
        /// Searches the sync model for a bar between the two nodes in both directions, so a bar
        /// stored as 7-&gt;3 is found for nodes 3 and 7. The bar is recorded in serializeId, but
        /// the caller writes the trace data.
        /// </summary>
        private static AnalyticalBar CreateNewAnalyticalBar(AnalyticalNode startNode, AnalyticalNode endNode, SerializeRSAObjectId serializeId)
        {
            AnalyticalBar analyticalBar;

            int barId = RSACore.RSAInstance.SyncRSADataModel.FindBarIdInSyncBarsByNodesIds(startNode.Id, endNode.Id);
            if (barId == -1)
                barId = RSACore.RSAInstance.SyncRSADataModel.FindBarIdInSyncBarsByNodesIds(endNode.Id, startNode.Id);
            if (barId == -1)
            {
                analyticalBar = new AnalyticalBar(startNode, endNode);
                ObjectTracedManager.RegisterBar(analyticalBar);
                RSABarsUtils.Create(analyticalBar.Id, startNode.Id, endNode.Id);
            }
            else
            {
                analyticalBar = AnalyticalBarBasedOnExistingRSABar(barId);
                ObjectTracedManager.RegisterBar(analyticalBar);
                if (RSACore.RSAInstance.SyncRSADataModel.IsBarUpdateNeeded(analyticalBar))
                    RSABarsUtils.Modify(analyticalBar.Id, startNode.Id, endNode.Id);
            }
            serializeId.SetBar(analyticalBar); //we will need this data on Update

            return analyticalBar;
        }

        /// <summary>
        /// Returns the node at the point, reusing an RSA node found by coordinates or creating one.
        /// Either way it is registered before RSA is written.
        /// </summary>
        private static AnalyticalNode CreateNewAnalyticalNode(Autodesk.DesignScript.Geometry.Point point)
        {
            AnalyticalNode analyticalNode;

            int analyticalNodeId = RSANodesUtils.GetRSANodeIdByPointFromSyncNodes(point);
            if (analyticalNodeId == -1)
            {
                analyticalNode = new AnalyticalNode(point);
                ObjectTracedManager.RegisterNode(analyticalNode);
                RSANodesUtils.Create(analyticalNode.Id, analyticalNode.X, analyticalNode.Y, analyticalNode.Z);
            }
            else
            {
                analyticalNode = AnalyticalNodeBasedOnExistingRSANode(analyticalNodeId);
                ObjectTracedManager.RegisterNode(analyticalNode);
                if (RSACore.RSAInstance.SyncRSADataModel.IsNodeUpdateNeeded(analyticalNode))
                    RSANodesUtils.Modify(analyticalNode.Id, analyticalNode.X, analyticalNode.Y, analyticalNode.Z);
            }
            return analyticalNode;
        }

        /// <summary>
        /// Maps an RSA node id to a wrapper: the registered one if ObjectTracedManager knows the
        /// id, otherwise one built from the sync model with a new UniqueId. That new wrapper is not
        /// registered here.
        /// </summary>
        private static AnalyticalNode AnalyticalNodeBasedOnExistingRSANode(int id)
        {
            AnalyticalNode analyticalNode;
            var uId = ObjectTracedManager.GetAnalyticalNodeUIdByRSAId(id);
            if (uId != -1)
            {
                analyticalNode = ObjectTracedManager.GetAnalyticalNodeByUId(uId);
            }
            else
            {
                analyticalNode = RSACore.RSAInstance.SyncRSADataModel.GetAnalyticalNodeByIdWithoutUIdFromSyncNodes(id);
                analyticalNode.UniqueId = ObjectTracedManager.GetNextUnusedObjectId();
            }
            return analyticalNode;
        }

        /// <summary>
        /// Bar counterpart of the node lookup above. A bar found only in the sync model gets a new
        /// UniqueId, and each caller here then registers it.
        /// </summary>
        private static AnalyticalBar AnalyticalBarBasedOnExistingRSABar(int id)
        {
            AnalyticalBar analyticalBar;
            var uId = ObjectTracedManager.GetAnalyticalBarUIdByRSAId(id);
            if (uId != -1)
            {
                analyticalBar = ObjectTracedManager.GetAnalyticalBarByUId(uId);
            }
            else
            {
                analyticalBar = RSACore.RSAInstance.SyncRSADataModel.GetAnalyticalBarByIdWithoutUIdFromSyncBars(id);
                analyticalBar.UniqueId = ObjectTracedManager.GetNextUnusedObjectId();
            }
            return analyticalBar;
        }

        public static AnalyticalBar ByAnalyticalNodes(AnalyticalNode startNode, AnalyticalNode endNode)
        {
            // RSA availability is checked before the arguments, so a missing RSA instance is
            // reported even when a node is null.
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("RSA couldn't be initialized");
            if (startNode == null) throw new ArgumentNullException("Start node is null");
            if (endNode == null) throw new ArgumentNullException("End node is null");
            return CreateByRSANodesIds(startNode.Id, endNode.Id);
        }

        /// <summary>
        /// Creates Analytical Bar by two points
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns>Analytical Bar</returns>
        public static AnalyticalBar ByPoints(Autodesk.DesignScript.Geometry.Point startPoint, Autodesk.DesignScript.Geometry.Point endPoint)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("RSA couldn't be initialized");
            if (startPoint == null) throw new ArgumentNullException("Start point is null");
            if (endPoint == null) throw new ArgumentNullException("End point is null");
            // Argument checks happen here, so the factory can assume both points are non-null.
            return CreateByGeometricalPoints(startPoint, endPoint);
        }

        /// <summary>
        /// Creates Analytical Bar by line
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static AnalyticalBar ByLine(Autodesk.DesignScript.Geometry.Line line)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("RSA couldn't be initialized");
            if (line == null) throw new ArgumentNullException("Line is null");
            // Delegates with the line's endpoints, so EnsureRSA runs twice. A line yields the same
            // nodes and bar as ByPoints with those two points.
            return ByPoints(line.StartPoint, line.EndPoint);
        }

        /// <summary>
        /// Apply a Section Property to the bar by a Section Property Name
        /// </summary>
        /// <param name="name"> Section property name</param>
        /// <returns></returns>
        public AnalyticalBar SetSectionByName(string name)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Check the status of RSA");
            // The catch rethrows unchanged, so exceptions from AnalyticalAttributes, such as an
            // empty name or a false RSA result, reach the caller as they are.
            try
            {
                return AnalyticalAttributes.SetSection(name, this);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Apply a Section Property to the bar by a Section Property Name
        /// </summary>
        /// <param name="analyticalBars"> List of the Analytical Bars</param>
        /// <param name="name"> Section property name</param>
        /// <returns></returns>
        public static System.Collections.Generic.List<AnalyticalBar> SetSectionByName(System.Collections.Generic.List<AnalyticalBar> analyticalBars, string name)
        {
            // Static list form: the whole list goes in one AnalyticalAttributes call, and the same
            // list instance is returned.
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Check the status of RSA");
            try
            {
                return AnalyticalAttributes.SetSections(name, analyticalBars);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Apply a Material Property to the bar by Material Name
        /// </summary>
        /// <param name="name">Material Name</param>
        /// <returns>Analytical Bar</returns>
        public AnalyticalBar SetMaterialByName(string name)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Check the status of RSA");
            try
            {
                return AnalyticalAttributes.SetMaterial(name, this);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Apply a Material Property to the bar by Material Name
        /// </summary>
        /// <param name="analyticalBars"> List of the Analytical Bars</param>
        /// <param name="name">Material Name</param>
        /// <returns>Analytical Bar</returns>
        public static System.Collections.Generic.List<AnalyticalBar> SetMaterialByName(System.Collections.Generic.List<AnalyticalBar> analyticalBars, string name)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Check the status of RSA");
            try
            {
                return AnalyticalAttributes.SetMaterials(name, analyticalBars);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Apply a Release Properties to the bar by Release Properties Name
        /// </summary>
        /// <param name="name">Release Properties Name</param>
        /// <returns>Analytical Bar</returns>
        public AnalyticalBar SetReleaseByName(string name)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Check the status of RSA");
            try
            {
                // Passing this as an AnalyticalBar selects the bar overload of SetRelease, so
                // BarRelease is applied, not the node-level Release.
                return AnalyticalAttributes.SetRelease(name, this);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Apply a Release Properties to the bar by Release Properties Name
        /// </summary>
        /// <param name="analyticalBars"> List of the Analytical Bars</param>
        /// <param name="name">Release Properties Name</param>
        /// <returns>Analytical Bar</returns>
        public static System.Collections.Generic.List<AnalyticalBar> SetReleaseByName(System.Collections.Generic.List<AnalyticalBar> analyticalBars, string name)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Check the status of RSA");
            try
            {
                return AnalyticalAttributes.SetReleases(name, analyticalBars);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Apply a Member to the bar by Member Name
        /// </summary>
        /// <param name="name">Member Name</param>
        /// <returns>Analytical Bar</returns>
        public AnalyticalBar SetMemberByName(string name)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Check the status of RSA");
            try
            {
                // Member assignment for this bar only; the static overload below handles lists.
                return AnalyticalAttributes.SetMember(name, this);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Apply a Member to the bar by Member Name
        /// </summary>
        /// <param name="analyticalBars"> List of the Analytical Bars</param>
        /// <param name="name">Member Name</param>
        /// <returns>Analytical Bar</returns>
        public static System.Collections.Generic.List<AnalyticalBar> SetMemberByName(System.Collections.Generic.List<AnalyticalBar> analyticalBars, string name)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Check the status of RSA");
            try
            {
                return AnalyticalAttributes.SetMembers(name, analyticalBars);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Apply an Offset to the bar by Offset name
        /// </summary>
        /// <param name="name">RSA Offset Name</param>
        /// <returns>Analytical Bar</returns>
        public AnalyticalBar SetOffsetByName(string name)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Check the status of RSA");
            try
            {
                // Offset by name; failures surface as exceptions from
                // AnalyticalAttributes.SetOffset.
                return AnalyticalAttributes.SetOffset(name, this);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Apply an Offset to the bar by Offset name
        /// </summary>
        /// <param name="analyticalBars"> List of the Analytical Bars</param>
        /// <param name="name">RSA Offset Name</param>
        /// <returns>Analytical Bar</returns>
        public static System.Collections.Generic.List<AnalyticalBar> SetOffsetByName(System.Collections.Generic.List<AnalyticalBar> analyticalBars, string name)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Check the status of RSA");
            try
            {
                return AnalyticalAttributes.SetOffsets(name, analyticalBars);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Apply a Cable to the bar by Cable Name
        /// </summary>
        /// <param name="name">Cable Name</param>
        /// <returns></returns>
        public AnalyticalBar SetCableByName(string name)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Check the status of RSA");
            try
            {
                return AnalyticalAttributes.SetCable(name, this);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Apply a Cable to the bar by Cable Name
        /// </summary>
        /// <param name="analyticalBars"> List of the Analytical Bars</param>
        /// <param name="name">Cable Name</param>
        /// <returns></returns>
        public static System.Collections.Generic.List<AnalyticalBar> SetCableByName(System.Collections.Generic.List<AnalyticalBar> analyticalBars, string name)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Check the status of RSA");
            try
            {
                // Cable list form, with the same contract as the other static setters.
                return AnalyticalAttributes.SetCables(name, analyticalBars);
            }
            catch
            {
                throw;
            }
        }

        public override string ToString()
        {
            // StartNode and EndNode are formatted through their own ToString.
            return String.Format("RSA Bar Id: {0} \n Bar UniqueId: {1} \n Nodes: ({2}, {3})",this.Id, this.UniqueId, this.StartNode,this.EndNode);
        }

        [IsVisibleInDynamoLibrary(false)]
        public void Dispose()
        {
            // Only the managed path exists; the class declares no finalizer, so Dispose(false) is
            // never reached from here.
            Dispose(true);
          
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each part is released only when its IsAllowToModifyByRSAIdAndType result is 0.
                // The nodes are checked independently, so end nodes may be disposed even when the
                // bar is kept.
                if(ObjectTracedManager.IsAllowToModifyByRSAIdAndType(this.Id, "Bar") == 0)
                    RemoveForDispose();                    

                if(ObjectTracedManager.IsAllowToModifyByRSAIdAndType(this.StartNode.Id, "Node") == 0)
                    StartNode.Dispose();

                if(ObjectTracedManager.IsAllowToModifyByRSAIdAndType(this.EndNode.Id, "Node") == 0)
                    EndNode.Dispose();
            }
        }

        private void RemoveForDispose()
        {
            // Unregistering first lets the count below see whether this was the last traced
            // object.
            ObjectTracedManager.ObjectsDictionary.Remove(UniqueId);

            // With nothing left registered, the whole RSA instance is disposed and no individual
            // bar delete is sent. Otherwise the bar is deleted only while RSA is running.
            if (ObjectTracedManager.ObjectsDictionary.Keys.Count == 0)
            {
                RSACore.RSAInstance.Dispose();
            }

            else
            {
                if (RSACore.RSAInstance.IsRSARunning())
                {
                    // Deleting in RSA and removing from the sync model together keeps
                    // FindBarIdInSyncBarsByNodesIds from returning this id later.
                    RSACore.RSAInstance.RSABars.Delete(this.Id);
                    RSACore.RSAInstance.SyncRSADataModel.RemoveSyncBarsbyId(this.Id);
                }
            }
        }
    }
}
