using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using DynamoServices;
using RobotOM;

namespace DynamoSimulation.RSA.AnalyticalModel.Loads
  {
  /// <summary>
  /// Represents a uniform load object applied to analytical bars.
  /// </summary>
  [RegisterForTrace]
  public class UniformLoad : IDisposable
    {
    #region Class Members

    /// <summary>
    /// Same trace key as LoadCase and PointLoad.
    /// </summary>
    private const string RSA_TRACE_ID = "{0459D869-0C72-447F-96D8-08A7FB92214B}-REVIT";

    /// <summary>
    /// Always six entries, in the order FX, FY, FZ, MX, MY, MZ; the properties index into it.
    /// </summary>
    internal List<double> Values = new List<double>{0,0,0,0,0,0};

    internal int UniqueId { get; set; }

    /// <summary>
    /// Gets or sets the Load id.
    /// </summary>
    /// <value>The Load id.</value>
    public int Id { get; set; }

    /// <summary>
    /// Gets or Set the Analytical Bars which this load belongs.
    /// </summary>
    public List<AnalyticalBar> AnalyticalBars { get; set; }

    /// <summary>
    /// Gets or Set the Load Case which this load belongs.
    /// </summary>
    /// <value>The Load Case.</value>
    public LoadCase LoadCase { get; set; }


    /// <summary>
    /// Gets or Sets the FX Components Magnitude
    /// </summary>
    /// <value>The  FX Component Magnitude</value>
    public double FX 
      {
      get { return Values[0]; }
      set { Values[0] = value; }
      }

    /// <summary>
    /// Gets or Sets the FY Components Magnitude
    /// </summary>
    /// <value>The  FY Component Magnitude</value>
    public double FY 
      {
      get { return Values[1]; }
      set { Values[1] = value; }
      }

    /// <summary>
    /// Gets or Sets the FZ Components Magnitude
    /// </summary>
    /// <value>The  FZ Component Magnitude</value>
    public double FZ 
      {
      get { return Values[2]; }
      set { Values[2] = value; }
      }


    /// <summary>
    /// Gets or Sets the MX Components Magnitude
    /// </summary>
    /// <value>The  MX Component Magnitude</value>
    public double MX
      {
      get { return Values[3]; }
      set { Values[3] = value; }
      }
    /// <summary>
    /// Gets or Sets the MY Components Magnitude
    /// </summary>
    /// <value>The  MY Component Magnitude</value>
    public double MY
      {
      get { return Values[4]; }
      set { Values[4] = value; }
      }

    /// <summary>
    /// Gets or Sets the MZ Components Magnitude
    /// </summary>
    /// <value>The  MZ Component Magnitude</value>
    public double MZ 
      {
      get { return Values[5]; }
      set { Values[5] = value; }
      }
    
    #endregion
    #region Constructors

    [IsVisibleInDynamoLibrary(false)]
    private UniformLoad()
      {
      }

    [IsVisibleInDynamoLibrary(false)]
    internal UniformLoad(List<AnalyticalBar> analyticalBars, LoadCase loadCase, List<double> values, int id)
      {
      Id = id;
      LoadCase = loadCase;
      AnalyticalBars = analyticalBars;
      // Keeps the caller's list, not a copy, so writes through FX to MZ change that list too.
      // Fewer than six entries makes the indexing throw.
      Values = values;
      FX = values[0];
      FY = values[1];
      FZ = values[2];
      MX = values[3];
      MY = values[4];
      MZ = values[5];

      }
    [IsVisibleInDynamoLibrary(false)]
    private UniformLoad(List<AnalyticalBar> analyticalBars, LoadCase loadCase, List<double> values, int id, int uniqueId) : this(analyticalBars, loadCase, values, id)
      {
        UniqueId = uniqueId;
      }

    /// <summary>
    /// The load id is the next free one in this load case, drawn from the same sequence as point
    /// loads. loadCase must be non-null here, which ByBars checks first.
    /// </summary>
    [IsVisibleInDynamoLibrary(false)]
    private UniformLoad(List<AnalyticalBar> analyticalBars, LoadCase loadCase, List<double> values)  : this(analyticalBars, loadCase, values,  RSALoadsUtils.GetNextAvailableRSALoadId(loadCase.Id), ObjectTracedManager.GetNextUnusedObjectId())
      {
      }
      #endregion

    /// <summary>
    /// Creates Uniform Load that is going to use 
    ///   in a Analytical Bar, Load Case and Force vector
    /// </summary>
    /// <param name="analyticalBars"> An array of Analytical Bars that this load belongs.</param>
    /// <param name="loadCase">The load case that this load belongs. </param>
    /// <param name="fx">The value in the X axis.Positive: Global Positive X</param>
    /// <param name="fy">The value in the Y axis.Positive: Global Positive Y</param>
    /// <param name="fz">The value in the Z axis.Positive: Global Positive Z</param>
    /// <param name="mx">The value in the X axis.Positive: Global Positive X</param>
    /// <param name="my">The value in the Y axis.Positive: Global Positive Y</param>
    /// <param name="mz">The value in the Z axis.Positive: Global Positive Z</param>
    /// <returns>Uniform Load</returns>
    public static UniformLoad ByBars(List<AnalyticalBar> analyticalBars, LoadCase loadCase, double fx = 0, double fy = 0, double fz = 0, double mx = 0, double my = 0, double mz = 0)
      {
      if (!RSACore.RSAInstance.EnsureRSA())
        throw new Exception("RSA couldn't be initialized");
      if (loadCase == null)
        throw new ArgumentNullException("loadCase is null");
      // An empty bar list is accepted; a null element throws when bar ids are read.
      if (analyticalBars == null)
        throw new ArgumentNullException("analyticalBars is null");
      var values = new List<double> {0, 0, 0, 0, 0, 0};
      values[0] = fx;
      values[1] = fy;
      values[2] = fz;
      values[3] = mx;
      values[4] = my;
      values[5] = mz;

      return CreateByRSAUniformLoad(analyticalBars, loadCase, values);
      }

    /// <summary>
    /// The traced load is looked up by unique id. With no trace, a new load is created and returned
    /// at once. Otherwise 0 updates it in place, and 1 creates a new load only when case, bar ids
    /// or values differ. Any other value returns the traced load unchanged.
    /// </summary>
    private static UniformLoad CreateByRSAUniformLoad(List<AnalyticalBar> analyticalBars, LoadCase loadCase, List<double> values)
      {
      UniformLoad currentLoad;

      SerializeRSAObjectId idTrace = TraceUtils.GetTraceData(RSA_TRACE_ID) as SerializeRSAObjectId;
      if (idTrace == null)
        {
        idTrace = new SerializeRSAObjectId();
        currentLoad = new UniformLoad(analyticalBars, loadCase, values);
        ObjectTracedManager.RegisterUniformLoad(currentLoad);

        // Bar ids are deduplicated with their first order kept; bars 7, 9, 7 are sent as 7, 9.
        RSALoadsUtils.CreateUniformLoad(currentLoad.Id, currentLoad.AnalyticalBars.Select(x=> x.Id).Distinct().ToList(), currentLoad.LoadCase.Id, currentLoad.Values);
        idTrace.SetUniformLoad(currentLoad);
        TraceUtils.SetTraceData(RSA_TRACE_ID,idTrace);
        return currentLoad;
        }
      int allowChange = ObjectTracedManager.IsAllowToModifyUIDAndType(idTrace.ObjectUniqueId, "UniformLoad");
      currentLoad = ObjectTracedManager.GetAnalyticalObjectByUId(idTrace.ObjectUniqueId) as UniformLoad;
      if (currentLoad != null)// Object still exist
        {
        /*If the original object has change the id, 
         * the next if must be run because the both (new and 
         * old) ids must be changed in the application and 
         * RSA recalculate it*/
        if (allowChange == 0)
          {
          currentLoad.Update(analyticalBars, loadCase, values);
          ObjectTracedManager.RegisterUniformLoad(currentLoad);
          // RSA is only modified when the sync model reports that an update is needed.
          if (RSACore.RSAInstance.SyncRSADataModel.IsUniformLoadUpdateNeeded(currentLoad))
            RSALoadsUtils.ModifyUniformLoad(currentLoad.Id, currentLoad.AnalyticalBars.Select(x=>x.Id).Distinct().ToList(), currentLoad.LoadCase.Id, currentLoad.Values);
          }
         else if (allowChange == 1)
                {
                    // The comparison is order-sensitive: bars 7, 9 against 9, 7 count as a change
                    // and create a new load. Values are compared exactly.
                    if (!((currentLoad.LoadCase.Id == loadCase.Id) && (currentLoad.AnalyticalBars.Select(x=>x.Id).Distinct().ToList().SequenceEqual(analyticalBars.Select(x=>x.Id).Distinct().ToList()))  && currentLoad.Values.SequenceEqual(values)))
                        {
                        currentLoad = new UniformLoad(analyticalBars, loadCase, values);
                        ObjectTracedManager.RegisterUniformLoad(currentLoad);
                        RSALoadsUtils.CreateUniformLoad(currentLoad.Id, currentLoad.AnalyticalBars.Select(x=>x.Id).Distinct().ToList(), currentLoad.LoadCase.Id, currentLoad.Values);
                        }
                }
        }
      else //Object is a copy of a original object
        /*The first if version must be run because the element id doesn't exist
                 * in RSA Model and neither on the current property list/dictionary*/
        {
          currentLoad = new UniformLoad(analyticalBars, loadCase, values);
          ObjectTracedManager.RegisterUniformLoad(currentLoad);
          RSALoadsUtils.CreateUniformLoad(currentLoad.Id, currentLoad.AnalyticalBars.Select(x => x.Id).Distinct().ToList(), currentLoad.LoadCase.Id, currentLoad.Values);
        }
      // The trace is rewritten on every path, so the next call finds the load returned now.
      idTrace.SetUniformLoad(currentLoad);
      TraceUtils.SetTraceData(RSA_TRACE_ID, idTrace);
      return currentLoad;
      }

    private void Update(List<AnalyticalBar> analyticalBars, LoadCase loadCase, List<double> values)
      {
      LoadCase = loadCase;
      AnalyticalBars = analyticalBars;
      Values = values;
      FX = values[0];
      FY = values[1];
      FZ = values[2];
      MX = values[3];
      MY = values[4];
      MZ = values[5];

      }

    #region IDiposable
    [IsVisibleInDynamoLibrary(false)]
    public void Dispose()
      {
      Dispose(true);
      }

    protected virtual void Dispose(bool disposing)
      {
      if (!disposing)
        return;
      // A load whose check is not 0 stays registered and stays in RSA.
      if (ObjectTracedManager.IsAllowToModifyUIDAndType(this.UniqueId, "UniformLoad") != 0)
        return;
      RemoveForDispose();
      }

    /// <summary>
    /// Not relies on protected Dispose to prevent the dispose pattern failure in the event of change 
    /// </summary>
    private void RemoveForDispose()
      {
      ObjectTracedManager.ObjectsDictionary.Remove(UniqueId);

      //if no objects remain in the manager, close rsa.
      if (ObjectTracedManager.ObjectsDictionary.Keys.Count == 0)
        {
        RSACore.RSAInstance.Dispose();
        return;
        }

      //Disposal in RSA itself is only necessary if the instance in still running 
      if (!RSACore.RSAInstance.IsRSARunning())
        return;
      //remove the numeric simulation (sync) mirroring of the deleted object, so the the result in this  sync model is consistent
      RSACore.RSAInstance.SyncRSADataModel.RemoveSyncUniformLoadsbyIdAndCaseId(this.Id, this.LoadCase.Id);

      IRobotLoadRecordMngr lRecords =
          (RSACore.RSAInstance.RSACases.Get(this.LoadCase.Id) as IRobotSimpleCase).Records;
      // The sync removal above must come before the renumbering below, while Id and case id still
      // name only this load.
      lRecords.Delete(this.Id);

      //fix the case "numbers" of other loads that are created after this load
      foreach (var loadI in ObjectTracedManager.GetAnalyticalUniformLoads())
        {
        // Ids above the deleted one move down by one: deleting load 2 of loads 1 to 4 turns 3 and
        // 4 into 2 and 3. Loads in other cases are untouched.
        if (loadI.LoadCase.Id == this.LoadCase.Id && loadI.Id > this.Id)
          {
          loadI.Id--;
          ObjectTracedManager.ReorderAndRegisterUniformLoad(loadI);
          // The sync uniform loads are rebuilt from scratch after each renumbered load, so they
          // carry the new id.
          RSACore.RSAInstance.SyncRSADataModel.SyncUniformLoads = new List<SyncUniformLoad>();
          RSACore.RSAInstance.SyncRSADataModel.FillSyncUniformLoads();
          }
        }
      // Point loads share the per-case numbering, so they shift down as well.
      foreach (var pointLoadI in ObjectTracedManager.GetAnalyticalPointLoads())
        {
        if (pointLoadI.LoadCase.Id == this.LoadCase.Id && pointLoadI.Id > this.Id)
          {
          pointLoadI.Id--;
          ObjectTracedManager.ReorderAndRegisterPointLoad(pointLoadI);
          RSACore.RSAInstance.SyncRSADataModel.UpdateSyncPointLoads();
          }
        }
      }
    #endregion
    #region Overrides

    public override string ToString()
      {
      return string.Format("RSA Load Id: {0} \n  UniqueId: {1} \n Case : {2}\n, Node: {3}\n, Values: ({4},{5},{6},{7},{8},{9})\n)", Id, UniqueId, LoadCase, string.Join(" ", AnalyticalBars.Select(x => x.Id)), FX, FY, FZ,
          MX, MY, MZ);
      }
    #endregion
    }
  }
