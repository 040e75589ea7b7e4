/*
 * Creates or reuses a load case in RSA from a nature, type and name, and ties it to the calling
 * Dynamo node through trace data. ByNatureAndType checks the inputs and then hands off to
 * CreateByRSACaseByNatureAndType. That method reads a SerializeRSAObjectId from the trace data
 * left by the node's last run, then creates, updates or replaces the case according to the status
 * ObjectTracedManager reports. Each path registers the result in ObjectTracedManager and writes
 * the trace data back. Dispose reverses this: it drops the case from the shared registry and
 * deletes it from RSA, or shuts RSA down when the registry becomes empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Runtime;
using DynamoServices;
using System.Xml;

namespace DynamoSimulation.RSA.AnalyticalModel.Loads
{
    [RegisterForTrace]
    public class LoadCase: IDisposable
    {
        /// <summary>
        /// Trace-data key; PointLoad.cs uses the same string.
        /// </summary>
        private const string RSA_TRACE_ID = "{0459D869-0C72-447F-96D8-08A7FB92214B}-REVIT";


        public int Id { get; set; }

        public string CaseNature { get; set; }

        public string CaseType { get; set; }

        public string CaseName { get; set; }

        /// <summary>
        /// Key of this case in ObjectTracedManager.ObjectsDictionary, which RemoveForDispose
        /// removes by; Id is the RSA case number passed to RSACasesUtils.
        /// </summary>
        internal int UniqueId { get; set; }

        [IsVisibleInDynamoLibrary(false)]
        private LoadCase() { }

        [IsVisibleInDynamoLibrary(false)]
        internal LoadCase(string caseNature, string caseType, int id, string name) 
        {
            CaseNature = caseNature;
            CaseType = caseType;
            Id = id;
            CaseName = name;
        }

        [IsVisibleInDynamoLibrary(false)]
        private LoadCase(string caseNature, string caseType, string name, int id, int uniqueId)
        {
            CaseNature = caseNature;
            CaseType = caseType;
            Id = id;
            CaseName = name;
            UniqueId = uniqueId;
        }

        /// <summary>
        /// Each call uses up a fresh RSA case id and a fresh object id, so it runs only on paths
        /// that really create a new case.
        /// </summary>
        [IsVisibleInDynamoLibrary(false)]
        private LoadCase(string caseNature, string caseType, string name) : this(caseNature, caseType, name, RSACasesUtils.GetNextAvailableRSACaseId(), ObjectTracedManager.GetNextUnusedObjectId()) { }


        /// <summary>
        /// Constructs a new LoadCase by giving it nature, type and name
        /// </summary>
        public static LoadCase ByNatureAndType(string caseNature, string caseType,  string caseName)
        {
            // RSA must be available before any argument is checked, so a failed start surfaces
            // first.
            if(!RSACore.RSAInstance.EnsureRSA())
                throw new Exception("RSA couldn't be initialized");

            // Only the empty string is rejected here; a null nature or type still fails the list
            // checks below, while a null name passes.
            if (caseNature == string.Empty) throw new ArgumentException("Case nature is not set");

            if (caseType == string.Empty) throw new ArgumentException("Case type is not set");

            if (caseName == string.Empty) throw new ArgumentException("Case name is not set");

            if (caseType != "Simple"
                && caseType != "Combination") throw new ArgumentException("Wrong case type");

            // A nature outside these six is rejected whatever the type.
            if (!(new List<string>{"Dead",
                        "Live",
                        "Wind",
                        "Snow",
                        "ULS",
                        "SLS"}).Contains(caseNature)) throw new ArgumentException("Wrong case nature");


            // Nature and type must agree: Dead, Live, Wind and Snow go only with Simple, and ULS
            // and SLS only with Combination. For example, ("ULS", "Simple") passes both checks
            // above but is rejected here.
            if (caseType == "Simple")
            {
                if(!(new List<string>{  "Dead",
                         "Live",
                         "Wind",
                         "Snow"}).Contains(caseNature)) throw new ArgumentException("Wrong case nature / type relation");
            }
                
            if (caseType == "Combination")
            {
                if(!(new List<string>{  "ULS",
                        "SLS"}).Contains(caseNature)) throw new ArgumentException("Wrong case nature / type relation");
            }


            return CreateByRSACaseByNatureAndType(caseNature, caseType, caseName);

        }

        /// <summary>
        /// Adds self-weight to this case in RSA, scaled by coefficient, and only when the nature is
        /// Dead. Returns this case when RSALoadsUtils.CreateSelfweight reports success, otherwise
        /// null.
        /// </summary>
        public LoadCase ModelSelfWeight(double coefficient = 1)
        {
            if (!RSACore.RSAInstance.EnsureRSA())
                throw new Exception("RSA couldn't be initialized");

            if (this == null)
                throw new ArgumentNullException("loadCase is null");

            if (CaseNature != "Dead")
                throw new ArgumentNullException("the nature of the loadCase should be Dead");
                

            if (RSALoadsUtils.CreateSelfweight(Id, coefficient))
                return this;

            return null;

        }
     

        /// <summary>
        /// Creates, updates or replaces the case depending on whether this node already owns one
        /// through its trace data.
        /// </summary>
        private static   LoadCase CreateByRSACaseByNatureAndType(string caseNature, string caseType, string caseName)
        {
            LoadCase analyticalLoadCase;
            // Holds the id saved by this node's previous run, or null on its first run.
            var objId = TraceUtils.GetTraceData(RSA_TRACE_ID) as SerializeRSAObjectId;
            if (objId == null)
            {
                objId = new SerializeRSAObjectId();
                analyticalLoadCase = new LoadCase(caseNature, caseType, caseName);
                // The case is registered before it is created in RSA, and is saved to trace data
                // last, so the next run can find it by its RSA id.
                ObjectTracedManager.RegisterCase(analyticalLoadCase);
                if (caseType == "Combination") RSACasesUtils.CreateCombinationCase(analyticalLoadCase.Id, caseNature, caseName);
                else RSACasesUtils.CreateSimpleCase(analyticalLoadCase.Id, analyticalLoadCase.CaseNature, caseName);
                objId.SetCase(analyticalLoadCase);
                TraceUtils.SetTraceData(RSA_TRACE_ID, objId);
            }
            else
            {
                // A status of 0 updates the found case in place, and 1 makes a new case only if
                // the nature, type or name changed. Any other status returns the found case
                // unchanged.
                var isAllowToModify = ObjectTracedManager.IsAllowToModifyByRSAIdAndType(objId.ObjectId, "Case");
                analyticalLoadCase = ObjectTracedManager.GetAnalyticalCaseByRSAId(objId.ObjectId);
                if (analyticalLoadCase != null)
                {
                    if (isAllowToModify == 0)
                    {
                        analyticalLoadCase.Update(caseNature, caseType, caseName);
                        ObjectTracedManager.RegisterCase(analyticalLoadCase);
                        // RSA is modified only when the sync model reports that its copy differs
                        // from the updated object.
                        if (RSACore.RSAInstance.SyncRSADataModel.IsCaseUpdateNeeded(analyticalLoadCase))
                        {
                            RSACasesUtils.Modify(analyticalLoadCase.Id, caseNature, caseType, caseName);
                        }
                    }
                    else if (isAllowToModify == 1 && (analyticalLoadCase.CaseNature != caseNature || analyticalLoadCase.CaseType != caseType || analyticalLoadCase.CaseName != caseName))
                    {
                        // The replacement takes new ids; the earlier case is not removed here.
                        analyticalLoadCase = new LoadCase(caseNature, caseType, caseName);
                        ObjectTracedManager.RegisterCase(analyticalLoadCase);
                        if (caseType == "Combination") RSACasesUtils.CreateCombinationCase(analyticalLoadCase.Id, caseNature, caseName);
                        else RSACasesUtils.CreateSimpleCase(analyticalLoadCase.Id, analyticalLoadCase.CaseNature, analyticalLoadCase.CaseName);
                    }
                }
                else
                {
                    // The traced RSA id no longer maps to a registered case, so a new one is built
                    // exactly as on a first run.
                    analyticalLoadCase = new LoadCase(caseNature, caseType, caseName);
                    ObjectTracedManager.RegisterCase(analyticalLoadCase);
                    if (caseType == "Combination") RSACasesUtils.CreateCombinationCase(analyticalLoadCase.Id, caseNature, caseName);
                    else RSACasesUtils.CreateSimpleCase( analyticalLoadCase.Id,analyticalLoadCase.CaseNature, analyticalLoadCase.CaseName);
                
                }
                // Trace data is rewritten on every rerun with whichever case is returned.
                objId.SetCase(analyticalLoadCase);
                TraceUtils.SetTraceData(RSA_TRACE_ID, objId);
            }

            return analyticalLoadCase;
        }

        private void Update(string caseNature, string caseType, string caseName)
        {
            CaseNature = caseNature;
            CaseType = caseType;
            CaseName = caseName;            
        }

        [IsVisibleInDynamoLibrary(false)]
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only a case whose modify status is 0 is removed; any other status leaves the
            // registry and RSA untouched.
            if (disposing && ObjectTracedManager.IsAllowToModifyByRSAIdAndType(Id, "Case") == 0)
            {
                RemoveForDispose();
            }
        }

        private  void RemoveForDispose()
        {
            // Removing the last registered object disposes the whole RSA instance instead of
            // deleting the single case. Otherwise the case is deleted from RSA and from the sync
            // model, but only while RSA is running.
            ObjectTracedManager.ObjectsDictionary.Remove(UniqueId);
            if (ObjectTracedManager.ObjectsDictionary.Keys.Count == 0)
            {
                RSACore.RSAInstance.Dispose();
            }
            else
            {
                if (RSACore.RSAInstance.IsRSARunning())
                {
                    RSACore.RSAInstance.RSACases.Delete(Id);
                    RSACore.RSAInstance.SyncRSADataModel.RemoveSyncCasesbyId(Id);
                }
            }
        }

        public override string ToString()
        {
            return "RSA Case Id: " + Id + " \n  UniqueId: " + UniqueId+ " \n Name: "+ CaseName + "\n Nature: " + CaseNature + "\n, Type: " + CaseType + "\n";
        }
    }
}
