using System;
using System.Collections.Generic;
using System.Linq;

using RobotOM;

using Autodesk.DesignScript.Runtime;

namespace DynamoSimulation.RSA
{
    /// <summary>
    /// Static helpers that add, change and remove load records in simple cases and keep the sync
    /// model's load lists in step.
    /// </summary>
    class RSALoadsUtils
    {
        #region Internal Methods

        /// <summary>
        /// Gets the id of the next available RSA Load.
        /// </summary>
        /// <returns>The id of the next available RSA Load.</returns>
        internal static int GetNextAvailableRSALoadId(int caseId)
        {
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Error");
            // The direct cast throws if the case is not a simple case. A null case gives 1.
            RobotSimpleCase Case = (RobotSimpleCase)RSACore.RSAInstance.RSACases.Get(caseId);
            if (Case != null)
            {
                // Record ids run from 1 to Count and close up after a delete, so the next id is
                // Count + 1. For example, 3 records give 4.
                return Case.Records.Count + 1;
            }
            return 1;
        }

        /// <summary>
        /// Create a new RSA Point Load.
        /// </summary>
        /// <param name="id">the id of the new rsa Point Load.</param>
        /// <returns>True if the new RSA Point Load created successfully. False if failed.</returns>
        internal static bool CreatePointLoad(int pointLoadId, List<int> analyticalNodeIds, int analyticalCaseId, List<double> values)
        {
            // The case must exist and be simple; otherwise Case is null and the next line throws.
            RobotSimpleCase Case = RSACore.RSAInstance.RSACases.Get(analyticalCaseId) as RobotSimpleCase;
            int id = Case.Records.New(IRobotLoadRecordType.I_LRT_NODE_FORCE);
            RobotLoadRecord record = Case.Records.Get(id) as RobotLoadRecord;
            // Objects are set from a space-separated id list; for example, [3, 7, 9] becomes "3 7
            // 9".
            record.Objects.FromText(string.Join(" ", analyticalNodeIds.ToArray()));
            // values must hold at least six entries, and only the first six are written.
            for (short i = 0; i < 6; i++)
            {
                record.SetValue(i, values[i]);
            }
            // Checks the record id returned by New, while the sync model is given pointLoadId.
            if (IsLoadExistByIdAndCaseId(id, analyticalCaseId))
            {
                RSACore.RSAInstance.SyncRSADataModel.AddToSyncPointLoads(pointLoadId, analyticalNodeIds,analyticalCaseId,values);
                return true;
            }
            return false;
        }

        internal static bool CreateUniformLoad(int uniformLoadId, List<int> analyticalBarsIds, int analyticalCaseId, List<double> values)
        {
            RobotSimpleCase Case = RSACore.RSAInstance.RSACases.Get(analyticalCaseId) as RobotSimpleCase;
            int id = Case.Records.New(IRobotLoadRecordType.I_LRT_BAR_UNIFORM);
            RobotLoadRecord record = Case.Records.Get(id) as RobotLoadRecord;
            record.Objects.FromText(string.Join(" ", analyticalBarsIds.ToArray()));
            for (short i = 0; i < 6; i++)
            {
                record.SetValue(i, values[i]);
            }
            if (IsLoadExistByIdAndCaseId(id, analyticalCaseId))
            {
                RSACore.RSAInstance.SyncRSADataModel.AddToSyncUniformLoads(uniformLoadId, analyticalBarsIds, analyticalCaseId, values);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Modifies an RSA Point Load.
        /// </summary>
        /// <param name="pointLoadId">the id of the RSA Load.</param>
        /// <param name="analyticalNodeIds">the new nodes of the RSA Load.</param>
        /// <param name="analyticalCaseId">the id of the case holding the RSA Load.</param>
        /// <param name="values">the new values of the RSA Load.</param>
        /// <returns>true if succeed, false if failed.</returns>
        internal static bool ModifyPointLoad(int pointLoadId, List<int> analyticalNodeIds, int analyticalCaseId, List<double> values)
        {
            bool modified = false;
            IRobotLoadRecord record = GetRSARecordByLoadIdAndCaseId(pointLoadId, analyticalCaseId);
            if (record != null)
            {
                // The id list is rewritten once if the counts differ or any id is missing. Order
                // is ignored, and an empty id list leaves the objects unchanged.
                for (int i = 0; i < analyticalNodeIds.Count; i++)
                {
                    if (record.Objects.Count != analyticalNodeIds.Count || !record.Objects.Contains(analyticalNodeIds[i]))
                    {
                        modified = true;
                        record.Objects.FromText(string.Join(" ", analyticalNodeIds.ToArray()));
                        break;
                    }
                }
                // Values are compared for exact equality, and only differing components are
                // written.
                for (short i = 0; i < 6; i++)
                {
                    if (record.GetValue(i) != values[i])
                    {
                        record.SetValue(i, values[i]);
                        modified = true;
                    }
                }
                if (modified)
                {
                    RSACore.RSAInstance.SyncRSADataModel.UpdateSyncPointLoads();
                }
                // Returns true for an existing record even when nothing changed.
                return true;
            }
            return false;
        }

        internal static bool ModifyUniformLoad(int uniformLoadId, List<int> analyticalBarsIds, int analyticalCaseId, List<double> values)
        {
            bool modified = false;
            IRobotLoadRecord record = GetRSARecordByLoadIdAndCaseId(uniformLoadId, analyticalCaseId);
            if (record != null)
            {
                for (int i = 0; i < analyticalBarsIds.Count; i++)
                {
                    if (record.Objects.Count != analyticalBarsIds.Count || !record.Objects.Contains(analyticalBarsIds[i]))
                    {
                        modified = true;
                        record.Objects.FromText(string.Join(" ", analyticalBarsIds.ToArray()));
                        break;
                    }
                }
                for (short i = 0; i < 6; i++)
                {
                    if (record.GetValue(i) != values[i])
                    {
                        record.SetValue(i, values[i]);
                        modified = true;
                    }
                }
                if (modified)
                {
                    RSACore.RSAInstance.SyncRSADataModel.UpdateSyncUniformLoads();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delete an existing RSA Load of an RSA Case when its case id exists; the later loads of the case move up.
        /// </summary>
        /// <param name="id">the id of the RSA Load to be deleted.</param>
        /// <param name="caseId">the id of the case holding the RSA Load.</param>
        /// <returns>True if deleted successfully. False if failed.</returns>
        internal static bool Delete(int id, int caseId)
        {

            if (RSACore.RSAInstance.RSACases.Exist(caseId) != 0)
            {
                IRobotLoadRecordMngr records = (RSACore.RSAInstance.RSACases.Get(caseId) as IRobotSimpleCase).Records;
                int count = records.Count;
                records.Delete(id);
                // Records.Delete gives no result, so success is judged by the count dropping.
                if (records.Count < count)
                {
                    // The deleted record may be either kind of load, so both sync lists are
                    // refreshed.
                    RSACore.RSAInstance.SyncRSADataModel.UpdateSyncPointLoads();
                    RSACore.RSAInstance.SyncRSADataModel.UpdateSyncUniformLoads();
                    return true;
                }
                return false;
            }
            return false;
        }
        internal static bool Delete(List<int> ids, int caseId)
        {
            // Nothing is deleted unless the case exists and every id is found first.
            if (RSACore.RSAInstance.RSACases.Exist(caseId) != 0 && ids.TrueForAll(id => IsLoadExistByIdAndCaseId(id, caseId)))
            {
                // Ids go highest first because each delete shifts later records down. For ids 2
                // and 5, deleting 2 first would turn record 5 into 4, and the next call would
                // remove a different record. Distinct keeps a repeated id from removing a second
                // record.
                foreach (int id in ids.Distinct().OrderByDescending(x => x)) 
                {
                    Delete(id, caseId);
                }
                return true;
            }
            return false;
        }



        /// <summary>
        /// Gets the RSA Load with the specified id.
        /// </summary>
        /// <param name="loadId">the id of the RSA Load.</param>
        /// <param name="loadCaseId">the id of the case holding the RSA Load.</param>
        /// <returns>The specified RSA Load record.</returns>
        internal static IRobotLoadRecord GetRSARecordByLoadIdAndCaseId(int loadId, int loadCaseId)
        {
            // Throws when the case is missing or not simple, because Case is then null.
            RobotSimpleCase Case = RSACore.RSAInstance.RSACases.Get(loadCaseId) as RobotSimpleCase;
            return Case.Records.Get(loadId);
        }

        /// <summary>
        /// Check a Point/Uniform Load exist or not.
        /// </summary>
        /// <param name="loadId"></param>
        /// <param name="loadCaseId"></param>
        /// <returns></returns>
        internal static bool IsLoadExistByIdAndCaseId(int loadId, int loadCaseId)
        {
            // Same precondition as GetRSARecordByLoadIdAndCaseId: the case must exist and be
            // simple.
            RobotSimpleCase Case = RSACore.RSAInstance.RSACases.Get(loadCaseId) as RobotSimpleCase;
            IRobotLoadRecord record = Case.Records.Get(loadId);
            if (record != null)
            {
                return true;
            }
            return false;
        }

        internal static bool CreateSelfweight(int analyticalCaseId, double coefficient)
        {
            try
            {
                RobotSimpleCase Case = RSACore.RSAInstance.RSACases.Get(analyticalCaseId) as RobotSimpleCase;
                // Looks for the first dead-load record among ids 1 to Count. dead ends past Count
                // when there is none.
                int dead = 1;
                while (dead <= Case.Records.Count && Case.Records.Get(dead).Type != IRobotLoadRecordType.I_LRT_DEAD) dead++;
                // A new dead record is added only when the case has none. Otherwise the first one
                // found keeps its settings and only its coefficient changes.
                if(dead > Case.Records.Count)
                {
                    int id = Case.Records.New(IRobotLoadRecordType.I_LRT_DEAD);
                    RobotLoadRecord record = Case.Records.Get(id) as RobotLoadRecord;
                    // The new record acts along negative Z, with the given coefficient, on the
                    // whole structure.
                    record.SetValue((short)IRobotDeadRecordValues.I_DRV_Z, -1);
                    record.SetValue((short)IRobotDeadRecordValues.I_DRV_COEFF, coefficient);
                    record.SetValue((short)IRobotDeadRecordValues.I_DRV_ENTIRE_STRUCTURE, 1);
                }
                else
                {
                    RobotLoadRecord record = Case.Records.Get(dead) as RobotLoadRecord;
                    record.SetValue((short)IRobotDeadRecordValues.I_DRV_COEFF, coefficient);
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure, including a missing or non-simple case, gives false.
                return false;
            }

        }
        #endregion
    }
}
