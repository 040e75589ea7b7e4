using System;
using System.Linq;


using RobotOM;

using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using DynamoSimulation.RSA.AnalyticalModel;

namespace DynamoSimulation.RSA
{
    class RSANodesUtils
    {
        #region Internal Methods

        /// <summary>
        /// Gets the id of the next available RSA node.
        /// </summary>
        /// <returns>The id of the next available RSA node.</returns>
        internal static int GetNextAvailableRSANodeId()
        {
            // RSA must be available before FreeNumber is read. Otherwise this throws a generic
            // Exception.
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Error");
            return RSACore.RSAInstance.RSANodes.FreeNumber;
        }


        /// <summary>
        /// Create a new RSA node.
        /// </summary>
        /// <param name="id">the id of the new rsa node.</param>
        /// <param name="x">the coordinate x of the new rsa node.</param>
        /// <param name="y">the coordinate y of the new rsa node.</param>
        /// <param name="z">the coordinate z of the new rsa node.</param>
        /// <returns>true if the new RSA node created successfully. False if failed.</returns>
        internal static bool Create(int id, double x, double y, double z)
        {
            // The returned RobotNode is NULL, so we can not know whether it is successfully created.
            RSACore.RSAInstance.RSANodes.Create(id, x, y, z);
            // RSA's Create gives no usable result, so success is judged by asking RSA afterwards.
            // Exist returns non-zero when the node is present.
            if (RSACore.RSAInstance.RSANodes.Exist(id) != 0)
            {
                // The sync model only gets the node once RSA confirms it. This keeps the sync
                // model from holding nodes RSA lacks.
                RSACore.RSAInstance.SyncRSADataModel.AddToSyncNodes(id, x, y, z);
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Modifies an RSA node.
        /// </summary>
        /// <param name="id">the id of the rsa node to be modified.</param>
        /// <param name="x">the new value of coordinate x.</param>
        /// <param name="y">the new value of coordinate y.</param>
        /// <param name="z">the new value of coordinate z.</param>
        /// <returns>true if succeed, false if failed.</returns>
        internal static bool Modify(int id, double x, double y, double z)
        {
            RobotNode node = GetRSANodeById(id);
            if (node != null)
            {
                node.X = x;
                node.Y = y;
                node.Z = z;
                // RSA is updated first, then the sync model, so sync coordinate lookups see the
                // new position.
                RSACore.RSAInstance.SyncRSADataModel.UpdateSyncNodes(id, x, y, z);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delete an existing RSA node.
        /// </summary>
        /// <param name="id">the id of the RSA node to be deleted.</param>
        /// <returns>True if deleted successfully. False if failed.</returns>
        internal static bool Delete(int id)
        {
            // A missing id returns false without calling Delete.
            if (RSACore.RSAInstance.RSANodes.Exist(id) != 0)
            {
                RSACore.RSAInstance.RSANodes.Delete(id);
                if (RSACore.RSAInstance.RSANodes.Exist(id) == 0)
                {
                    // The sync entry is removed only after RSA no longer reports the node. A
                    // failed delete leaves both sides unchanged.
                    RSACore.RSAInstance.SyncRSADataModel.RemoveSyncNodesbyId(id);
                    return true;
                }
                
                return false;
            }
                
            return false;
        }

        /// <summary>
        /// Gets the RSA node with the specified id.
        /// </summary>
        /// <param name="id">the id of the RSA node.</param>
        /// <returns>The specified RSA node, if not found, it returns null.</returns>
        internal static RobotNode GetRSANodeById(int id)
        {
            return RSACore.RSAInstance.RSANodes.Get(id) as RobotNode;
        }

        /// <summary>
        /// Coordinates and number come from the live RSA node, not from the sync model. Returns
        /// null when RSA has no node with this id.
        /// </summary>
        internal static AnalyticalNode GetAnalyticalNodeByRSAIdWithoutUIdFromRSA(int id)
        {
            RobotNode rsaNode = GetRSANodeById(id);
            if (rsaNode != null)
            {
                return new AnalyticalNode(rsaNode.X, rsaNode.Y, rsaNode.Z, rsaNode.Number);
            }
            return null;
        }

        /// <summary>
        /// Gets the node id from the syncNodes.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        internal static int GetRSANodeIdByPointFromSyncNodes(Point point)
        {
            return RSACore.RSAInstance.SyncRSADataModel.FindRSANodeIdInSyncNodesByCoordinates(point.X, point.Y, point.Z);
            
        }

        internal static int GetRSANodeIdBycoordinatesFromSyncNodes(double x, double y, double z)
        {
            return RSACore.RSAInstance.SyncRSADataModel.FindRSANodeIdInSyncNodesByCoordinates(x, y, z);
        }
        /// <summary>
        /// The comparison is strict. Value 1.0005 with source 1.0 and precision 0.001 is true, but
        /// a difference exactly equal to precision is false.
        /// </summary>
        static bool areAlmostEquals(double value, double source, double precision)
        {
            if (Math.Abs(value - source) < precision)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
