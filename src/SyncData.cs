/*
 * Keeps an in-memory snapshot of a Robot structural model as five flat lists (nodes, bars, load
 * cases, nodal point loads and bar uniform loads) so later code can tell what changed and what
 * already exists. The Fill methods read every object from the Robot collections held by
 * RSACore.RSAInstance and append records to the lists of RSACore.RSAInstance.SyncRSADataModel, not
 * to this object's own lists. The AddTo, Update and Remove methods then edit those same shared
 * lists entry by entry. The IsUpdateNeeded, IsExist, Find and GetAnalytical methods query them.
 * Entries are found by linear search on small integer arrays, so the meaning of each array slot is
 * the contract every method shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamoSimulation.RSA.AnalyticalModel;
namespace DynamoSimulation.RSA
{
    internal class SyncData
    {


        /// <summary>
        /// Each entry stores the Robot node number in Id and its X, Y, Z coordinates in Data[0],
        /// Data[1] and Data[2]; coordinate lookups match within 0.0001 per axis.
        /// </summary>
        internal List<SyncNode>      SyncNodes;
        /// <summary>
        /// Bar number sits in Data[0], start node number in Data[1] and end node number in Data[2].
        /// Every bar lookup relies on this slot order.
        /// </summary>
        internal List<SyncBar>      SyncBars;
        /// <summary>
        /// Case number is in Data[0], nature in Data[1] and case type in Data[2], with the name
        /// kept separately; the two int slots come either from Robot enum casts or from list
        /// positions in AddToSyncCases.
        /// </summary>
        internal List<SyncCase> SyncCases;
        /// <summary>
        /// Each point load is keyed by the pair IDs[0] (the record's 1-based position in its case's
        /// record manager) and IDs[1] (the case number), so one IDs[0] value can occur in several
        /// cases.
        /// </summary>
        internal List<SyncPointLoad> SyncPointLoads;
        /// <summary>
        /// Uniform loads use the same (record position, case number) key as point loads, with
        /// BarIds in place of NodeIds.
        /// </summary>
        internal List<SyncUniformLoad> SyncUniformLoads;

        /// <summary>
        /// Starts with five empty lists, so the lookups and Remove methods work before any Fill
        /// call and the null checks in the Find methods do not fire.
        /// </summary>
        public SyncData()
        {
            SyncNodes = new List<SyncNode>();
            SyncBars = new List<SyncBar>();
            SyncCases = new List<SyncCase>();
            SyncPointLoads = new List<SyncPointLoad>();
            SyncUniformLoads = new List<SyncUniformLoad>();
        }

        /// <summary>
        /// Reads the whole Robot model in the order nodes, bars, cases, point loads, uniform loads.
        /// No Fill method checks for existing entries, so running this on a populated model appends
        /// a second copy of every record.
        /// </summary>
        public void FillAll()
        {
            FillSyncNodes();
            FillSyncBars();
            FillSyncCases();
            FillSyncPointLoads();
            FillSyncUniformLoads();
        }

        /// <summary>
        /// Robot collections are indexed from 1, hence the loop from 1 up to and including Count;
        /// an empty model leaves the list unchanged.
        /// </summary>
        internal void FillSyncNodes()
        {
            RobotOM.IRobotCollection nodes = RSACore.RSAInstance.RSANodes.GetAll();
            for (int iter = 1; iter <= nodes.Count; iter++)
            {
                // The collection returns untyped objects, so each one is cast to RobotNode before
                // its number and coordinates are copied.
                RobotOM.RobotNode node = nodes.Get(iter) as RobotOM.RobotNode;
                SyncNode syncNode = new SyncNode();
                syncNode.Id = node.Number;
                syncNode.Data[0] = node.X;
                syncNode.Data[1] = node.Y;
                syncNode.Data[2] = node.Z;
                RSACore.RSAInstance.SyncRSADataModel.SyncNodes.Add(syncNode);
            }
        }

        internal void FillSyncBars()
        {
            // Same 1-based walk as for nodes; only the bar number and its two node numbers are
            // copied, so sections, releases and other bar properties are not tracked.
            RobotOM.IRobotCollection bars = RSACore.RSAInstance.RSABars.GetAll();
            for (int iter = 1; iter <= bars.Count; iter++)
            {
                RobotOM.RobotBar bar = bars.Get(iter) as RobotOM.RobotBar;
                SyncBar sbar = new SyncBar();
                sbar.Data[0] = bar.Number;
                sbar.Data[1] = bar.StartNode;
                sbar.Data[2] = bar.EndNode;
                RSACore.RSAInstance.SyncRSADataModel.SyncBars.Add(sbar);
            }
        }

        internal void FillSyncCases()
        {
            RobotOM.IRobotCollection cases = RSACore.RSAInstance.RSACases.GetAll();
            for (int iter = 1; iter <= cases.Count; iter++)
            {
                RobotOM.IRobotCase cas = cases.Get(iter) as RobotOM.IRobotCase;
                SyncCase sc = new SyncCase();
                sc.Data[0] = cas.Number;
                // Nature and type are stored as the integer values of the Robot enums;
                // IsCaseUpdateNeeded later compares them with positions in its name lists.
                sc.Data[1] = (int)cas.Nature;
                sc.Data[2] = (int)cas.Type;
                sc.Name = cas.Name;
                RSACore.RSAInstance.SyncRSADataModel.SyncCases.Add(sc);
            }
        }

        internal void FillSyncPointLoads()
        {
            // Walks every case but reads records only from simple cases, so loads inside
            // combination cases never reach the point load list.
            RobotOM.IRobotCollection cases = RSACore.RSAInstance.RSACases.GetAll();
            for (int iter = 1; iter <= cases.Count; iter++)
            {
                RobotOM.IRobotCase cas = cases.Get(iter) as RobotOM.IRobotCase;
                if (cas.Type == RobotOM.IRobotCaseType.I_CT_SIMPLE)
                {
                    // Records are reached through the simple case's record manager, whose Get is
                    // also 1-based.
                    RobotOM.RobotLoadRecordMngr loads = (cas as RobotOM.RobotSimpleCase).Records as RobotOM.RobotLoadRecordMngr;
                    for (int iter2 = 1; iter2 < loads.Count + 1; iter2++)
                    {
                        // Only nodal force records become point loads; every other record type is
                        // skipped but still takes up a position, so IDs[0] can jump, for example
                        // 1, 3, 4.
                        if (loads.Get(iter2).Type != RobotOM.IRobotLoadRecordType.I_LRT_NODE_FORCE) continue;
                        SyncPointLoad syncPointLoad = new SyncPointLoad();
                        syncPointLoad.IDs[0] = iter2;
                        syncPointLoad.IDs[1] = cas.Number;
                        // A record whose object selection prints as empty gets a fresh empty
                        // NodeIds list. Otherwise each selected node number is appended one by one
                        // to the list the new SyncPointLoad already holds.
                        if (loads.Get(iter2).Objects.ToText() != string.Empty)
                        {
                            for (int iter3 = 1; iter3 < loads.Get(iter2).Objects.Count + 1; iter3++)
                            {
                                syncPointLoad.NodeIds.Add(loads.Get(iter2).Objects.Get(iter3));
                            }
                        }
                        else
                        {
                            syncPointLoad.NodeIds = new List<int>(0);
                        }

                        // Copies the first six record values, indices 0 to 5, into Data; the
                        // comparison and AddTo methods also assume exactly six values.
                        for (short iterr = 0; iterr<6;iterr++)
                        {
                            syncPointLoad.Data[iterr] = loads.Get(iter2).GetValue(iterr);
                        }
                        RSACore.RSAInstance.SyncRSADataModel.SyncPointLoads.Add(syncPointLoad);
                    }
                }
            }
        }

        internal void FillSyncUniformLoads()
        {
            // Mirrors FillSyncPointLoads, walking only simple cases and their 1-based records.
            RobotOM.IRobotCollection cases = RSACore.RSAInstance.RSACases.GetAll();
            for (int iter = 1; iter <= cases.Count; iter++)
            {
                RobotOM.IRobotCase cas = cases.Get(iter) as RobotOM.IRobotCase;
                if (cas.Type == RobotOM.IRobotCaseType.I_CT_SIMPLE)
                {
                    RobotOM.RobotLoadRecordMngr loads = (cas as RobotOM.RobotSimpleCase).Records as RobotOM.RobotLoadRecordMngr;
                    for (int iter2 = 1; iter2 < loads.Count + 1; iter2++)
                    {
                        // Keeps only bar uniform load records; the skipped records still count
                        // toward the record position stored in IDs[0].
                        if (loads.Get(iter2).Type != RobotOM.IRobotLoadRecordType.I_LRT_BAR_UNIFORM) continue;
                        SyncUniformLoad syncUniformLoad = new SyncUniformLoad();
                        syncUniformLoad.IDs[0] = iter2;
                        syncUniformLoad.IDs[1] = cas.Number;
                        // An empty selection leaves the load with an empty BarIds list instead of
                        // bar numbers.
                        if (loads.Get(iter2).Objects.ToText() != string.Empty)
                        {
                            for (int iter3 = 1; iter3 < loads.Get(iter2).Objects.Count + 1; iter3++)
                            {
                                syncUniformLoad.BarIds.Add(loads.Get(iter2).Objects.Get(iter3));
                            }
                        }
                        else
                        {
                            syncUniformLoad.BarIds = new List<int>(0);
                        }

                        // Six record values are copied, matching the six values that
                        // AddToSyncUniformLoads and IsUniformLoadUpdateNeeded read.
                        for (short iterr = 0; iterr < 6; iterr++)
                        {
                            syncUniformLoad.Data[iterr] = loads.Get(iter2).GetValue(iterr);
                        }
                        RSACore.RSAInstance.SyncRSADataModel.SyncUniformLoads.Add(syncUniformLoad);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a node only when no entry with this Id exists; a duplicate id is ignored silently
        /// and does not refresh the stored coordinates, which is what UpdateSyncNodes is for.
        /// </summary>
        internal void AddToSyncNodes(int id,double x, double y, double z)
        {
            int index = RSACore.RSAInstance.SyncRSADataModel.SyncNodes.FindIndex(o => o.Id == id);
            if (index == -1)
            {
                SyncNode syncNode = new SyncNode();
                syncNode.Id = id;
                syncNode.Data[0] = x;
                syncNode.Data[1] = y;
                syncNode.Data[2] = z;
                RSACore.RSAInstance.SyncRSADataModel.SyncNodes.Add(syncNode);
            }
        }

        /// <summary>
        /// Inserts a bar only when its number, stored in Data[0], is not yet present; an existing
        /// bar keeps its old end nodes.
        /// </summary>
        internal void AddToSyncBars(int id,int start, int end)
        {
            int index = RSACore.RSAInstance.SyncRSADataModel.SyncBars.FindIndex(o => o.Data[0] == id);
            if (index == -1)
            {
                SyncBar sBar = new SyncBar();
                sBar.Data[0] = id;
                sBar.Data[1] = start;
                sBar.Data[2] = end;
                RSACore.RSAInstance.SyncRSADataModel.SyncBars.Add(sBar);
            }
        }

        /// <summary>
        /// Converts the text nature and type into list positions before storing. For example "Wind"
        /// becomes 2 and "Combination" becomes 1, while any text not in the lists, including a
        /// different letter case, becomes -1.
        /// </summary>
        internal void AddToSyncCases(int id,string caseNature , string caseType, string caseName)
        {
            int index = RSACore.RSAInstance.SyncRSADataModel.SyncCases.FindIndex(o => o.Data[0] == id);
            if (index == -1)
            {
                SyncCase syncCase = new SyncCase();
                List<string> natureNames = new List<string>() { "Dead", "Live", "Wind", "Snow" };
                List<string> typeNames = new List<string>() { "Simple", "Combination" };
                syncCase.Data[0] = id;
                syncCase.Data[1] = natureNames.FindIndex(x => x == caseNature);
                syncCase.Data[2] = typeNames.FindIndex(x => x == caseType);
                syncCase.Name = caseName;
                RSACore.RSAInstance.SyncRSADataModel.SyncCases.Add(syncCase);
            }
        }


        internal void AddToSyncPointLoads(int pointLoadId, List<int> nodeIds, int caseId, List<double> values)
        {
            // Duplicates are detected on the pair (load id, case id), so the same load id may be
            // added once per case.
            int index = RSACore.RSAInstance.SyncRSADataModel.SyncPointLoads.FindIndex(o => o.IDs[0] == pointLoadId && o.IDs[1] == caseId);
            if (index == -1)
            {
                SyncPointLoad syncPointLoad = new SyncPointLoad();
                syncPointLoad.IDs[1] = caseId;
                syncPointLoad.IDs[0] = pointLoadId;
                // Copies the caller's node list so that later changes to the caller's list do not
                // alter the stored load; a null nodeIds throws here.
                syncPointLoad.NodeIds = new List<int>(nodeIds);
                // values must hold at least six items, or indexing throws
                // ArgumentOutOfRangeException; extra items are ignored.
                for (short iterr = 0; iterr < 6; iterr++)
                {
                    syncPointLoad.Data[iterr] = values[iterr];
                }
                RSACore.RSAInstance.SyncRSADataModel.SyncPointLoads.Add(syncPointLoad);
            }          
        }

        internal void AddToSyncUniformLoads(int uniformLoadId, List<int> barIds, int caseId, List<double> values)
        {
            // Same (load id, case id) key and copy rules as AddToSyncPointLoads, applied to bars.
            int index = RSACore.RSAInstance.SyncRSADataModel.SyncUniformLoads.FindIndex(o => o.IDs[0] == uniformLoadId && o.IDs[1] == caseId);
            if (index == -1)
            {
                SyncUniformLoad syncUniformLoad = new SyncUniformLoad();
                syncUniformLoad.IDs[1] = caseId;
                syncUniformLoad.IDs[0] = uniformLoadId;
                syncUniformLoad.BarIds = new List<int>(barIds);
                for (short iterr = 0; iterr < 6; iterr++)
                {
                    syncUniformLoad.Data[iterr] = values[iterr];
                }
                RSACore.RSAInstance.SyncRSADataModel.SyncUniformLoads.Add(syncUniformLoad);
            }             
        }


        /// <summary>
        /// Reads number and coordinates from a live Robot node and forwards them to the id-based
        /// overload, which only replaces an entry that already exists.
        /// </summary>
        internal void UpdateSyncNodes(RobotOM.RobotNode node)
        {
            UpdateSyncNodes(node.Number,node.X,node.Y,node.Z);
        }

        internal void UpdateSyncBars(RobotOM.RobotBar bar)
        {
            UpdateSyncBars(bar.Number,bar.StartNode,bar.EndNode);
        }

        /// <summary>
        /// Casts the Robot nature and type enums to int so the stored slots match the form written
        /// by FillSyncCases.
        /// </summary>
        internal void UpdateSyncCases(RobotOM.IRobotCase loadCase)
        {
            UpdateSyncCases(loadCase.Number, (int)loadCase.Nature, (int)loadCase.Type, loadCase.Name);
        }

        /// <summary>
        /// Rebuilds all point loads rather than patching one, because a load's key is its record
        /// position and positions shift when Robot records are added or deleted. The list is
        /// replaced before the refill so that old entries do not stay next to the new ones.
        /// </summary>
        internal void UpdateSyncPointLoads()
        {
            RSACore.RSAInstance.SyncRSADataModel.SyncPointLoads = new List<SyncPointLoad>();
            RSACore.RSAInstance.SyncRSADataModel.FillSyncPointLoads();
        }

        /// <summary>
        /// Discards and rereads every uniform load for the same reason as UpdateSyncPointLoads.
        /// </summary>
        internal void UpdateSyncUniformLoads()
        {
            RSACore.RSAInstance.SyncRSADataModel.SyncUniformLoads = new List<SyncUniformLoad>();
            RSACore.RSAInstance.SyncRSADataModel.FillSyncUniformLoads();
        }



        /// <summary>
        /// Replaces the matching entry with a new SyncNode instead of editing the old one, so the
        /// list position is kept and other code that holds the old object still sees the old
        /// values. An unknown id is ignored.
        /// </summary>
        internal void UpdateSyncNodes(int id, double x, double y, double z)
        {
            int index = RSACore.RSAInstance.SyncRSADataModel.SyncNodes.FindIndex(o => o.Id == id);
            if (index != -1)
            {
                SyncNode syncNode = new SyncNode();
                syncNode.Id = id;
                syncNode.Data[0] = x;
                syncNode.Data[1] = y;
                syncNode.Data[2] = z;
                RSACore.RSAInstance.SyncRSADataModel.SyncNodes[index] = syncNode;
            }
        }

        /// <summary>
        /// Replaces the bar at its current index and keeps the list order; nothing happens when the
        /// bar number is not stored.
        /// </summary>
        private void UpdateSyncBars(int id, int start, int end)
        {
            int index = RSACore.RSAInstance.SyncRSADataModel.SyncBars.FindIndex(o => o.Data[0] == id);
            if (index != -1)
            {
                SyncBar sBar = new SyncBar();
                sBar.Data[0] = id;
                sBar.Data[1] = start;
                sBar.Data[2] = end;
                RSACore.RSAInstance.SyncRSADataModel.SyncBars[index] = sBar;
            }
        }

        /// <summary>
        /// Receives nature and type already as ints, unlike AddToSyncCases, and writes them
        /// unchanged.
        /// </summary>
        private void UpdateSyncCases(int id, int caseNature, int caseType, string caseName)
        {
            int index = RSACore.RSAInstance.SyncRSADataModel.SyncCases.FindIndex(o => o.Data[0] == id);
            if (index != -1)
            {
                SyncCase syncCase = new SyncCase();
                syncCase.Data[0] = id;
                syncCase.Data[1] = caseNature;
                syncCase.Data[2] = caseType;
                syncCase.Name = caseName;
                RSACore.RSAInstance.SyncRSADataModel.SyncCases[index] = syncCase;
            }
        }

        private void UpdateSyncPointLoads(RobotOM.IRobotLoadRecord PointLoad,int pointLoadId,int caseId, int nodeId)
        {
        }



        /// <summary>
        /// Returns false for a bar number that is not stored, so an unknown bar is never reported
        /// as needing an update. Otherwise it returns true as soon as either end node number
        /// differs; swapped ends such as 4 to 7 stored and 7 to 4 given also count as a change.
        /// </summary>
        private bool IsBarUpdateNeeded(int id, int start, int end)
        {
            int index = RSACore.RSAInstance.SyncRSADataModel.SyncBars.FindIndex(o => o.Data[0] == id);
            if (index != -1)
            {
                SyncBar sBar = RSACore.RSAInstance.SyncRSADataModel.SyncBars[index];
                if (sBar.Data[1] != start)
                {
                    return true;

                }
                if (sBar.Data[2] != end)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Coordinates are compared with a tolerance of 0.0001 on each axis. For example, stored x
        /// 1.0 and new x 1.00005 differ by 0.00005 and count as equal, while 1.0002 triggers an
        /// update. An id that is not stored returns false.
        /// </summary>
        private bool IsNodeUpdateNeeded(int id, double x, double y, double z)
        {
            double accuracy = 0.0001;
            int index = RSACore.RSAInstance.SyncRSADataModel.SyncNodes.FindIndex(o => o.Id == id);
            if (index != -1)
            {
                SyncNode syncNode = RSACore.RSAInstance.SyncRSADataModel.SyncNodes[index];
                if (!AreAlmostEquals(x, syncNode.Data[0], accuracy))
                {
                    return true;
                }
                if (!AreAlmostEquals(y, syncNode.Data[1], accuracy))
                {
                    return true;
                }
                if (!AreAlmostEquals(z, syncNode.Data[2], accuracy))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps the incoming text to list positions as AddToSyncCases does and compares them with
        /// the stored ints. A stored entry from FillSyncCases only matches when the Robot enum
        /// value equals the list position. The name is compared with ordinary case-sensitive string
        /// equality.
        /// </summary>
        private bool IsCaseUpdateNeeded(int id, string caseNature, string caseType, string caseName)
        {
            int index = RSACore.RSAInstance.SyncRSADataModel.SyncCases.FindIndex(o => o.Data[0] == id);
            if (index != -1)
            {
                SyncCase syncCase = RSACore.RSAInstance.SyncRSADataModel.SyncCases[index];
                List<string> natureNames = new List<string>() { "Dead", "Live", "Wind", "Snow" };
                List<string> typeNames = new List<string>() { "Simple", "Combination" };
                if (syncCase.Data[1] != (natureNames.FindIndex(x => x == caseNature)))
                {
                    return true;
                }
                if (syncCase.Data[2] != (typeNames.FindIndex(x => x == caseType)))
                {
                    return true;
                }
                if (syncCase.Name != (caseName))
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsPointLoadUpdateNeeded(int pointLoadId, List<int> nodeIds, int caseId, List<double> values)
        {
            // The entry is found by both ids, so the id checks that follow always see equal
            // values; the decision comes from the node list and the values.
            int index = RSACore.RSAInstance.SyncRSADataModel.SyncPointLoads.FindIndex(o => o.IDs[0] == pointLoadId && o.IDs[1] == caseId);
            if (index != -1)
            {
                SyncPointLoad syncPointLoad = RSACore.RSAInstance.SyncRSADataModel.SyncPointLoads[index];
                if (syncPointLoad.IDs[0] != pointLoadId)
                {
                    return true;
                }
                // SequenceEqual is order-sensitive, so nodes [3, 5] against stored [5, 3] counts
                // as a change.
                if (!syncPointLoad.NodeIds.SequenceEqual(nodeIds))
                {
                    return true;
                }
                if (syncPointLoad.IDs[1] != caseId)
                {
                    return true;
                }
                // Values are compared exactly, with no tolerance, so any floating-point
                // difference, however small, reports an update; values must contain at least six
                // items.
                for (short iterr = 0; iterr < 6; iterr++)
                {
                    if (syncPointLoad.Data[iterr] != values[iterr])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool IsUniformLoadUpdateNeeded(int uniformLoadId, List<int> barIds, int caseId, List<double> values)
        {
            int index = RSACore.RSAInstance.SyncRSADataModel.SyncUniformLoads.FindIndex(o => o.IDs[0] == uniformLoadId && o.IDs[1] == caseId);
            if (index != -1)
            {
                SyncUniformLoad syncUniformLoad = RSACore.RSAInstance.SyncRSADataModel.SyncUniformLoads[index];
                if (syncUniformLoad.IDs[0] != uniformLoadId)
                {
                    return true;
                }
                // Compares bar lists in order, so the same bars in a different order count as a
                // change.
                if (!syncUniformLoad.BarIds.SequenceEqual(barIds))
                {
                    return true;
                }
                if (syncUniformLoad.IDs[1] != caseId)
                {
                    return true;
                }
                // Exact comparison of the six load values, unlike the tolerance used for node
                // coordinates.
                for (short iterr = 0; iterr < 6; iterr++)
                {
                    if (syncUniformLoad.Data[iterr] != values[iterr])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unpacks the analytical node into id and coordinates for the tolerance-based private
        /// check.
        /// </summary>
        internal bool IsNodeUpdateNeeded(AnalyticalNode node)
        {
            return IsNodeUpdateNeeded(node.Id, node.X, node.Y, node.Z);
        }

        /// <summary>
        /// Passes the ids of the bar's end nodes, not the node objects, to match the node numbers
        /// held in Data[1] and Data[2].
        /// </summary>
        internal bool IsBarUpdateNeeded(AnalyticalBar bar)
        {
            return IsBarUpdateNeeded(bar.Id, bar.StartNode.Id, bar.EndNode.Id);
        }

        internal bool IsCaseUpdateNeeded(AnalyticalModel.Loads.LoadCase loadCase)
        {
            return IsCaseUpdateNeeded(loadCase.Id, loadCase.CaseNature, loadCase.CaseType, loadCase.CaseName);
        }

        /// <summary>
        /// Reduces the load's nodes to their ids and drops repeated ids before the ordered
        /// comparison, so a node listed twice does not by itself cause a mismatch.
        /// </summary>
        internal bool IsPointLoadUpdateNeeded(AnalyticalModel.Loads.PointLoad pointLoad)
        {
            return IsPointLoadUpdateNeeded(pointLoad.Id, pointLoad.AnalyticalNodes.Select(x=>x.Id).Distinct().ToList(), pointLoad.LoadCase.Id, pointLoad.Values);
        }

        /// <summary>
        /// Same id projection and de-duplication as the point load overload, applied to the load's
        /// bars.
        /// </summary>
        internal bool IsUniformLoadUpdateNeeded(AnalyticalModel.Loads.UniformLoad uniformLoad)
        {
            return IsUniformLoadUpdateNeeded(uniformLoad.Id, uniformLoad.AnalyticalBars.Select(x => x.Id).Distinct().ToList(), uniformLoad.LoadCase.Id, uniformLoad.Values);
        }

        /// <summary>
        /// Uses a strict less-than, so a difference exactly equal to precision counts as not equal.
        /// </summary>
        private bool AreAlmostEquals(double value, double source, double precision)
        {
            if (Math.Abs(value - source) < precision)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Throws a plain Exception when the node list is null and returns -1 when no node has this
        /// id.
        /// </summary>
        internal int FindSyncNodeIndexById(int id)
        {
            if (RSACore.RSAInstance.SyncRSADataModel.SyncNodes == null)
            {
                throw new Exception("Error");
            }
            return RSACore.RSAInstance.SyncRSADataModel.SyncNodes.FindIndex(x => x.Id == id);
        }

        /// <summary>
        /// Searches by bar number in Data[0]; the index it returns is a position in the shared
        /// model's list.
        /// </summary>
        internal int FindSyncBarIndexById(int id)
        {
            if (RSACore.RSAInstance.SyncRSADataModel.SyncBars == null)
            {
                throw new Exception("Error");
            }
            return RSACore.RSAInstance.SyncRSADataModel.SyncBars.FindIndex(x => x.Data[0] == id);
        }

        /// <summary>
        /// Returns the first bar that starts at this node, even though several bars can share one
        /// start node.
        /// </summary>
        internal int FindSyncBarIndexByStartNodeId(int id)
        {
            if (RSACore.RSAInstance.SyncRSADataModel.SyncBars == null)
            {
                throw new Exception("Error");
            }
            return RSACore.RSAInstance.SyncRSADataModel.SyncBars.FindIndex(x => x.Data[1] == id);
        }

        internal int FindSyncBarIndexByEndNodeId(int id)
        {
            if (RSACore.RSAInstance.SyncRSADataModel.SyncBars == null)
            {
                throw new Exception("Error");
            }
            return RSACore.RSAInstance.SyncRSADataModel.SyncBars.FindIndex(x => x.Data[2] == id);
        }

        /// <summary>
        /// Matches direction exactly: a bar stored from 4 to 7 is found for (4, 7) but not for (7,
        /// 4).
        /// </summary>
        internal int FindSyncBarIndexByStartEndNodesIds(int startId, int endId)
        {
            if (RSACore.RSAInstance.SyncRSADataModel.SyncBars == null)
            {
                throw new Exception("Error");
            }
            return RSACore.RSAInstance.SyncRSADataModel.SyncBars.FindIndex(x => (x.Data[1] == startId && x.Data[2] == endId));
        }

        /// <summary>
        /// Ignores direction by trying the given order first and the swapped order second. For a
        /// bar stored 4 to 7, the query (7, 4) misses on the first call and hits on the second.
        /// </summary>
        internal int FindSyncBarIndexByNodesIds(int startId, int endId)
        {
            int res = FindSyncBarIndexByStartEndNodesIds(startId, endId);
            if (res != -1)
            {
                return res;
            }
            else
            {
                return FindSyncBarIndexByStartEndNodesIds(endId, startId);
            }
        }
        

        /// <summary>
        /// Returns the bar number, not its index, or -1. The index comes from the shared model's
        /// list but is read from this object's own SyncBars.
        /// </summary>
        internal int FindBarIdInSyncBarsByNodesIds(int startId, int endId)
        {
            int index = FindSyncBarIndexByNodesIds(startId, endId);
            if (index != -1)
            {
                return SyncBars[index].Data[0];
            }
            return -1;
        }



        /// <summary>
        /// Returns the Id of the first node that lies within 0.0001 of the point on every axis
        /// separately, which is a box test and not a distance test, or -1 when none is that close.
        /// The result is a node number and not a list index.
        /// </summary>
        internal int FindRSANodeIdInSyncNodesByCoordinates(double x,double y,double z)
        {

            if (RSACore.RSAInstance.SyncRSADataModel.SyncNodes == null)
            {
                throw new Exception("Error");
            }
            double err = 0.0001;
            foreach (var node in RSACore.RSAInstance.SyncRSADataModel.SyncNodes)
            {
                double dX = Math.Abs(x - node.Data[0]);
                double dY = Math.Abs(y - node.Data[1]);
                double dZ = Math.Abs(z - node.Data[2]);
                if (dX < err && dY < err && dZ < err)
                {
                    return node.Id;
                }
            }
            return -1;
        }

        /// <summary>
        /// Matches the load id only, across all cases, so it is true if any case holds a point load
        /// in that record position.
        /// </summary>
        internal bool IsExistPointLoadById(int id)
        {
            int i = RSACore.RSAInstance.SyncRSADataModel.SyncPointLoads.FindIndex(x => x.IDs[0] == id);
            if (i != -1)
            {
                return true;
            }
            return false;
        }

        internal bool IsExistUniformLoadById(int id)
        {
            int i = RSACore.RSAInstance.SyncRSADataModel.SyncUniformLoads.FindIndex(x => x.IDs[0] == id);
            if (i != -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A node counts as used when a point load lists it or when it is the start or end of any
        /// stored bar; loads whose NodeIds is null are skipped instead of throwing.
        /// </summary>
        internal bool IsExistNodeUsed(int nodeId)
        {
            
            int i = RSACore.RSAInstance.SyncRSADataModel.SyncPointLoads.FindIndex(x => x.NodeIds != null && x.NodeIds.Contains(nodeId));
            if (i != -1)
            {
                return true;
            }
            i = RSACore.RSAInstance.SyncRSADataModel.SyncBars.FindIndex(x => (x.Data[1] == nodeId || x.Data[2] == nodeId));
            if (i != -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reports only whether a bar with this number is stored.
        /// </summary>
        internal bool IsExistBarUsed(int barId)
        {
            
            int i = RSACore.RSAInstance.SyncRSADataModel.SyncBars.FindIndex(x => x.Data[0] == barId);
            if (i != -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks three things independently: that the load id exists in any case, that the case
        /// exists and that the node exists. It does not require the load to belong to that case or
        /// to reference that node. Any failed step returns false.
        /// </summary>
        internal bool IsExistPointLoadUsed(int pointLoadId,int nodeId,int caseId)
        {
            int i = RSACore.RSAInstance.SyncRSADataModel.SyncPointLoads.FindIndex(x => x.IDs[0] == pointLoadId);
            if (i != -1)
            {
                i = RSACore.RSAInstance.SyncRSADataModel.SyncCases.FindIndex(x => x.Data[0] == caseId);
                if (i != -1)
                {
                    i = RSACore.RSAInstance.SyncRSADataModel.SyncNodes.FindIndex(x => x.Id == nodeId);
                    if (i != -1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same three separate existence checks as IsExistPointLoadUsed; the node id is looked up
        /// among stored nodes, not among the load's bars.
        /// </summary>
        internal bool IsExistUniformLoadUsed(int uniformLoadId, int nodeId, int caseId)
        {
            int i = RSACore.RSAInstance.SyncRSADataModel.SyncUniformLoads.FindIndex(x => x.IDs[0] == uniformLoadId);
            if (i != -1)
            {
                i = RSACore.RSAInstance.SyncRSADataModel.SyncCases.FindIndex(x => x.Data[0] == caseId);
                if (i != -1)
                {
                    i = RSACore.RSAInstance.SyncRSADataModel.SyncNodes.FindIndex(x => x.Id == nodeId);
                    if (i != -1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Removes only the first entry with this bar number and does nothing when it is not found.
        /// </summary>
        internal void RemoveSyncBarsbyId(int id)
        {
            int i = RSACore.RSAInstance.SyncRSADataModel.SyncBars.FindIndex(x => x.Data[0] == id);
            if (i != -1)
            {
                RSACore.RSAInstance.SyncRSADataModel.SyncBars.RemoveAt(i);
            }
        }

        internal void RemoveSyncNodesbyId(int id)
        {
            int i = RSACore.RSAInstance.SyncRSADataModel.SyncNodes.FindIndex(x => x.Id == id);
            if (i != -1)
            {
                RSACore.RSAInstance.SyncRSADataModel.SyncNodes.RemoveAt(i);
            }
        }

        internal void RemoveSyncCasesbyId(int id)
        {
            int i = RSACore.RSAInstance.SyncRSADataModel.SyncCases.FindIndex(x => x.Data[0] == id);
            if (i != -1)
            {
                RSACore.RSAInstance.SyncRSADataModel.SyncCases.RemoveAt(i);
            }
        }

        /// <summary>
        /// Removes the single load matching both the record position and the case number; the same
        /// position in other cases stays.
        /// </summary>
        internal void RemoveSyncPointLoadsbyIdAndCaseId(int id,int caseId)
        {
            int i = RSACore.RSAInstance.SyncRSADataModel.SyncPointLoads.FindIndex(x => x.IDs[0] == id && x.IDs[1] == caseId);
            if (i != -1)
            {
                RSACore.RSAInstance.SyncRSADataModel.SyncPointLoads.RemoveAt(i);
            }
        }

        internal void RemoveSyncUniformLoadsbyIdAndCaseId(int id, int caseId)
        {
            int i = RSACore.RSAInstance.SyncRSADataModel.SyncUniformLoads.FindIndex(x => x.IDs[0] == id && x.IDs[1] == caseId);
            if (i != -1)
            {
                RSACore.RSAInstance.SyncRSADataModel.SyncUniformLoads.RemoveAt(i);
            }
        }

        /// <summary>
        /// Builds a new AnalyticalNode from the stored coordinates and number, or returns null when
        /// the id is not stored. The index is found in the shared model's list and read from this
        /// object's SyncNodes.
        /// </summary>
        internal AnalyticalNode GetAnalyticalNodeByIdWithoutUIdFromSyncNodes(int id)
        {
            int i = FindSyncNodeIndexById(id);
            if (i != -1)
            {
                SyncNode node = SyncNodes[i];
                AnalyticalNode anNode = new AnalyticalNode(node.Data[0],node.Data[1],node.Data[2],node.Id);
                return anNode;
            }
            return null;
        }

        /// <summary>
        /// Returns null unless the bar and both of its end nodes are stored. Each end node is
        /// rebuilt as a new AnalyticalNode, so two bars sharing a node get separate node objects.
        /// </summary>
        internal AnalyticalBar GetAnalyticalBarByIdWithoutUIdFromSyncBars(int id)
        {
            int barIndex = FindSyncBarIndexById(id);
            if (barIndex != -1)
            {
                SyncBar bar = SyncBars[barIndex];
                int startIndex = FindSyncNodeIndexById(bar.Data[1]);
                int endIndex = FindSyncNodeIndexById(bar.Data[2]);
                if (startIndex != -1 && endIndex != -1)
                {
                    AnalyticalNode startNode = new AnalyticalNode(SyncNodes[startIndex].Data[0], SyncNodes[startIndex].Data[1], SyncNodes[startIndex].Data[2], SyncNodes[startIndex].Id);
                    AnalyticalNode endNode = new AnalyticalNode(SyncNodes[endIndex].Data[0], SyncNodes[endIndex].Data[1], SyncNodes[endIndex].Data[2], SyncNodes[endIndex].Id);
                    AnalyticalBar anBar = new AnalyticalBar(startNode, endNode, bar.Data[0]);
                    return anBar;
                }
                return null;
            }
            return null;
        }
    }
}
