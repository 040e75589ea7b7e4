using System;
using System.Linq;


using RobotOM;

using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using DynamoSimulation.RSA.AnalyticalModel;

namespace DynamoSimulation.RSA
{
    /// <summary>
    /// Wrappers over the RSA bar server that keep SyncRSADataModel in step with each successful
    /// create, modify or delete.
    /// </summary>
    class RSABarsUtils
    {
        #region Internal Methods

        /// <summary>
        /// Gets the id of the next available RSA bar.
        /// </summary>
        /// <returns>The id of the next available RSA bar.</returns>
        internal static int GetNextAvailableRSABarId()
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Error");
            // The number is chosen by RSA. It is not reserved, so a Create with another number in
            // between can take it.
            return RSACore.RSAInstance.RSABars.FreeNumber;
        }

        /// <summary>
        /// Create a new RSA bar.
        /// </summary>
        /// <param name="id">the id of the new rsa bar.</param>
        /// <param name="startNode">the start node of the new rsa bar.</param>
        /// <param name="endNode">the end node of the new rsa bar.</param>
        /// <returns>True if the new RSA bar created successfully. False if failed.</returns>
        internal static bool Create(int id, int startNode, int endNode)
        {
            // The returned RobotBar is NULL, so we can not know whether it is successfully created.
            RSACore.RSAInstance.RSABars.Create(id, startNode, endNode);
            // Existence is re-checked after Create, and the sync model is updated only when the
            // bar is really there. Exist returns a nonzero int when the bar exists.
            if (RSACore.RSAInstance.RSABars.Exist(id) != 0)
            {
                RSACore.RSAInstance.SyncRSADataModel.AddToSyncBars(id, startNode, endNode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Modifies an RSA bar.
        /// </summary>
        /// <param name="id">the id of the RSA bar.</param>
        /// <param name="startNode">the new start node of the RSA bar.</param>
        /// <param name="endNode">the new end node of the RSA bar.</param>
        /// <returns>true if succeed, false if failed.</returns>
        internal static bool Modify(int id, int startNode, int endNode)
        {
            bool modified = false;
            RobotBar bar = GetRSABarById(id);
            if (bar != null)
            {
                // Only ends that differ are written, so the sync model is updated only on a real
                // change.
                if (bar.StartNode != startNode)
                {
                    bar.StartNode = startNode;
                    modified = true;
                }
                if (bar.EndNode != endNode)
                {
                    bar.EndNode = endNode;
                    modified = true;
                }
                if (modified)
                {
                    RSACore.RSAInstance.SyncRSADataModel.UpdateSyncBars(bar);
                }
                // Returns true whenever the bar exists, even if nothing changed.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delete an existing RSA bar.
        /// </summary>
        /// <param name="id">the id of the RSA bar to be deleted.</param>
        /// <returns>True if deleted successfully. False if failed.</returns>
        internal static bool Delete(int id)
        {
            // Deleting a number that does not exist returns false without touching RSA or the sync
            // model.
            if (RSACore.RSAInstance.RSABars.Exist(id) != 0)
            {
                RSACore.RSAInstance.RSABars.Delete(id);
                // Existence is checked again after Delete. The sync entry is removed only once RSA
                // no longer reports the bar.
                if (RSACore.RSAInstance.RSABars.Exist(id) == 0)
                {
                    RSACore.RSAInstance.SyncRSADataModel.RemoveSyncBarsbyId(id);
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Gets the RSA bar with the specified id.
        /// </summary>
        /// <param name="id">the id of the RSA bar.</param>
        /// <returns>The specified RSA bar, if not found, it returns null.</returns>
        internal static RobotBar GetRSABarById(int id)
        {
            // The "as" cast yields null when Get returns nothing or an object that is not a
            // RobotBar.
            return RSACore.RSAInstance.RSABars.Get(id) as RobotBar;
        }

        /// <summary>
        /// Gets the bar id from the RSA model.
        /// </summary>
        /// <param name="startNode"></param>
        /// <param name="endNode"></param>
        /// <returns></returns>
        internal static int GetRSABarIdByNodesIdsFromRSA(int startNode, int endNode)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Error");
            RobotOM.IRobotCollection allBars = RSACore.RSAInstance.RSABars.GetAll();
            // RSA collections are 1-based. The first bar in collection order wins, and direction
            // matters: asking for (3, 5) does not find a bar from node 5 to node 3. -1 means no
            // match.
            for (int i = 1; i <= allBars.Count; i++)
            {
                RobotBar bar = (RobotBar)allBars.Get(i);
                if (bar.StartNode == startNode && bar.EndNode == endNode)
                {
                    return bar.Number;
                }
            }
            return -1;
        }

        internal static AnalyticalBar GetAnalyticalBarByRSAIdWithoutUIdFromRSA(int id)
        {
            RobotBar rsaBar = GetRSABarById(id);
            if (rsaBar != null)
            {
                // Both ends are read from RSA by node number rather than looked up in
                // ObjectTracedManager. Null means the bar number does not exist.
                AnalyticalNode startNode = RSANodesUtils.GetAnalyticalNodeByRSAIdWithoutUIdFromRSA(rsaBar.StartNode);
                AnalyticalNode endNode = RSANodesUtils.GetAnalyticalNodeByRSAIdWithoutUIdFromRSA(rsaBar.EndNode);
                return new AnalyticalBar(startNode, endNode, rsaBar.Number);
            }
            return null;
        }

        #endregion
    }
}
