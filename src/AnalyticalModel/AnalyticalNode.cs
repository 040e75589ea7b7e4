using System;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using DynamoServices;

namespace DynamoSimulation.RSA.AnalyticalModel
{
    /// <summary>
    /// The RSA-independent representation of an RSA concept.
    /// </summary>
    [RegisterForTrace]
    public class AnalyticalNode : IDisposable
    {
        /// <summary>
        /// Same key as in AnalyticalBar. Stored trace data is found only by this exact string.
        /// </summary>
        private const string RSA_TRACE_ID = "{0459D869-0C72-447F-96D8-08A7FB92214B}-REVIT";

        /// <summary>
        /// X Value from node
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Y Value from node
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Z Value from node
        /// </summary>
        public double Z { get; set; }

        /// <summary>
        /// The RSA Unique ID that represents this node in RSA
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// UniqueId is the key in ObjectTracedManager.ObjectsDictionary and in trace lookups. Id is
        /// the RSA node number used in RSA calls.
        /// </summary>
        internal int UniqueId { get; set; }

        private AnalyticalNode()
        {
        }

        /// <summary>
        /// UniqueId stays 0 with this overload.
        /// </summary>
        internal AnalyticalNode(double x, double y, double z, int id)
        {
            X = x;
            Y = y;
            Z = z;
            Id = id;
        }

        internal AnalyticalNode(double x, double y, double z, int id, int uniqueId)
        {
            X = x;
            Y = y;
            Z = z;
            Id = id;
            UniqueId = uniqueId;
        }

        /// <summary>
        /// Allocates the next free RSA node id and the next unused trace object id. The RSA node
        /// itself is created later by RSANodesUtils.Create.
        /// </summary>
        internal AnalyticalNode(Point point) : this(point.X, point.Y, point.Z, RSANodesUtils.GetNextAvailableRSANodeId(), ObjectTracedManager.GetNextUnusedObjectId())
        {
        }

        internal AnalyticalNode(double x, double y, double z) : this(x, y, z, RSANodesUtils.GetNextAvailableRSANodeId(), ObjectTracedManager.GetNextUnusedObjectId())
        {
        }

        /// <summary>
        /// Ids are kept, so callers follow with Modify on the same RSA node rather than Create.
        /// </summary>
        internal void UpdateCoordinates(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        internal void UpdateCoordinates(Point point)
        {
            UpdateCoordinates(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// On first execution at a call site, reuses a synced node at exactly these coordinates or
        /// creates one, then stores it in trace data. On re-execution, a synced node at the new
        /// coordinates is preferred, and otherwise the traced node is moved. Trace data is written
        /// only on the first execution.
        /// </summary>
        private static AnalyticalNode CreateByCoordinates(double x, double y, double z)
        {
            AnalyticalNode node;
            //there is node info stored in it
            var tracedNode = TraceUtils.GetTraceData(RSA_TRACE_ID) as SerializeRSAObjectId;
            if (tracedNode == null)
            {
                // A result of -1 means no synced node has these coordinates.
                var existingId = RSANodesUtils.GetRSANodeIdBycoordinatesFromSyncNodes(x, y, z);
                tracedNode = new SerializeRSAObjectId();
                if (existingId == -1)
                {
                    node = new AnalyticalNode(x, y, z);
                    ObjectTracedManager.RegisterNode(node);
                    RSANodesUtils.Create(node.Id, node.X, node.Y, node.Z);
                }
                else
                {
                    // if we have many node with same coordinates, making sure  the uId is unique
                    var existingNodeUId = ObjectTracedManager.GetAnalyticalNodeUIdByRSAId(existingId);
                    if (existingNodeUId != -1)
                    {
                        node = ObjectTracedManager.GetAnalyticalNodeByUId(existingNodeUId);
                    }
                    else
                    {
                        node = RSACore.RSAInstance.SyncRSADataModel.GetAnalyticalNodeByIdWithoutUIdFromSyncNodes(existingId);
                        node.UniqueId = ObjectTracedManager.GetNextUnusedObjectId();
                    }
                    ObjectTracedManager.RegisterNode(node);
                    if (RSACore.RSAInstance.SyncRSADataModel.IsNodeUpdateNeeded(node))
                    {
                        RSANodesUtils.Modify(node.Id, node.X, node.Y, node.Z);
                    }
                }
                tracedNode.SetNode(node);
                TraceUtils.SetTraceData(RSA_TRACE_ID, tracedNode);
            }
            else
            {
                // make sure the node exsited in RSA as well
                var newNodeId = RSANodesUtils.GetRSANodeIdBycoordinatesFromSyncNodes(x, y, z);
                int state = -1;
                // No synced node is at the new coordinates, so the node traced at this call site
                // is used instead.
                if (newNodeId == -1)
                {
                    //check  uID
                    node = ObjectTracedManager.GetAnalyticalNodeByUId(tracedNode.ObjectUniqueId);
                    if (node == null)
                    {
                        node = new AnalyticalNode(x, y, z);
                        ObjectTracedManager.RegisterNode(node);
                        RSANodesUtils.Create(node.Id, node.X, node.Y, node.Z);
                    }
                    else
                    {
                        // A result of 0 moves the traced node. A result of 1 creates a new node.
                        // Any other value returns the traced node with its old coordinates.
                        state = ObjectTracedManager.IsAllowToModifyByRSAIdAndType(tracedNode.ObjectId, "Node");
                        if (state == 0) //no need to redo it, just update 
                        {
                            node.UpdateCoordinates(x, y, z);
                            ObjectTracedManager.RegisterNode(node);
                            if (RSACore.RSAInstance.SyncRSADataModel.IsNodeUpdateNeeded(node))
                            {
                                RSANodesUtils.Modify(node.Id, node.X, node.Y, node.Z);
                            }
                        }
                        else if (state == 1)
                        {
                            node = new AnalyticalNode(x, y, z);
                            ObjectTracedManager.RegisterNode(node);
                            RSANodesUtils.Create(node.Id, node.X, node.Y, node.Z);
                        }
                    }
                }
                else
                {
                    node = ObjectTracedManager.GetAnalyticalNodeByRSAId(newNodeId);
                    if (node == null) //not possible 
                    {
                        node = new AnalyticalNode(x, y, z);
                        ObjectTracedManager.RegisterNode(node);
                        RSANodesUtils.Create(node.Id, node.X, node.Y, node.Z);
                    }
                    else
                    {
                        // A node already at these coordinates is updated only when the result is 0
                        // and is returned as is otherwise.
                        state = ObjectTracedManager.IsAllowToModifyByRSAIdAndType(node.Id, "Node");
                        if (state == 0)
                        {
                            node.UpdateCoordinates(x, y, z);
                            ObjectTracedManager.RegisterNode(node);
                            if (RSACore.RSAInstance.SyncRSADataModel.IsNodeUpdateNeeded(node))
                            {
                                RSANodesUtils.Modify(node.Id, node.X, node.Y, node.Z);
                            }
                        }
                    }
                }
            }

            return node;
        }

        public override string ToString()
        {
            return string.Format("Node Id: {0} \n Node UniqueId: {1} \n Coordinates: ({2}, {3}, {4})", Id, UniqueId, X, Y, Z);
        }

        [IsVisibleInDynamoLibrary(false)]
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The node is removed only when the manager returns 0 for its RSA id.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ObjectTracedManager.IsAllowToModifyByRSAIdAndType(Id, "Node") == 0)
                {
                    RemoveForDispose();
                }
            }
        }

        /// <summary>
        /// The trace entry is removed first. When it was the last traced object, the whole RSA
        /// instance is disposed instead of deleting only this node.
        /// </summary>
        private void RemoveForDispose()
        {
            ObjectTracedManager.ObjectsDictionary.Remove(UniqueId);
            if (ObjectTracedManager.ObjectsDictionary.Keys.Count == 0)
            {
                RSACore.RSAInstance.Dispose();
            }
            else
            {
                //but for changed object, at the end of graph execution, we need check whether we need remove it from RSA as well
                if (RSACore.RSAInstance.IsRSARunning() )
                {
                    RSACore.RSAInstance.RSANodes.Delete(Id);
                    RSACore.RSAInstance.SyncRSADataModel.RemoveSyncNodesbyId(Id);
                }
            }
        }

        /// <summary>
        /// Convert a DesignScript Node to an <see cref="AnalyticalNode"/> in RSA.
        /// </summary>
        /// <param name="x">X Coordinate of Node</param>
        /// <param name="y">Y Coordinate of Node</param>
        /// <param name="z">Z Coordinate of Node</param>
        public static AnalyticalNode ByCoordinates(double x, double y, double z)
        {
            if (!RSACore.RSAInstance.EnsureRSA())
            {
                throw new Exception("Check the status of RSA");
            }
            return CreateByCoordinates(x, y, z);
        }

        /// <summary>
        /// Convert a DesignScript Node to an <see cref="AnalyticalNode"/> in RSA.
        /// </summary>
        /// <param name="point">Point that belongs to a RSA Node</param>
        public static AnalyticalNode ByPoint(Point point)
        {
            // RSA availability is checked before the null point. ByCoordinates checks RSA again.
            if (!RSACore.RSAInstance.EnsureRSA())
            {
                throw new Exception("Check the status of RSA");
            }
            if (point == null)
            {
                throw new ArgumentNullException("Point is null");               
            }
            return ByCoordinates(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// Apply support condition to node
        /// </summary>
        /// <param name="name">support name  Fixed, Pinned, Free</param>
        /// <returns name="node">AnalyticalNode unchanged, but with associated support assigned</returns>
        public AnalyticalNode SetSupportByName(string name)
        {
            if (!RSACore.RSAInstance.EnsureRSA())
            {
                throw new Exception("Check the status of RSA");
            }
            try
            {
                return AnalyticalAttributes.SetSupport(name, this);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Apply support condition to nodes
        /// </summary>
        /// <param name="name">support name  Fixed, Pinned, Free</param>
        /// <param name="nodes"> IList of AnalyticalNode</param>
        /// <returns name="node">IList of AnalyticalNodes unchanged, but with associated support assigned</returns>
        public static System.Collections.Generic.List<AnalyticalNode> SetSupportByName(
            System.Collections.Generic.List<AnalyticalNode> nodes, string name)
        {
            if (!RSACore.RSAInstance.EnsureRSA())
            {
                throw new Exception("Check the status of RSA");
            }
            try
            {
                return AnalyticalAttributes.SetSupports(name, nodes);
            }
            catch
            {
                throw;
            }
        }
    }
}
