using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using DynamoSimulation.RSA.AnalyticalModel;
using DynamoSimulation.RSA.AnalyticalModel.Loads;
using DynamoServices;

namespace DynamoSimulation.RSA
  {
    /// <summary>
    /// Process-wide registry of analytical objects, all held in static fields and shared by every
    /// caller. Each entry is keyed by unique id, and its tuple holds Item1 = RSA id, Item2 = type
    /// tag, Item3 = object and Item4 = modifying state.
    /// </summary>
    [IsVisibleInDynamoLibrary(false)]
    public class ObjectTracedManager
    {
    /// <summary>
    /// The counter behind GetNextUnusedObjectId. It is only ever incremented here, so removing an
    /// entry does not free its id for reuse.
    /// </summary>
    internal static int ObjectId = 0;

    /// <summary>
    /// Set by every RegisterObject call, on both insert and replace. RemoveObjectByUId does not set
    /// it.
    /// </summary>
    internal static bool HasChanged = false;

    /// <summary>
    /// Gets the next unused object unique id.
    /// </summary>
    /// <returns>Int. that represent the unused object unique id.</returns>
    public static int GetNextUnusedObjectId()
    {
      // Returns the value before the increment. Starting from 0, the first call returns 0, the
      // second 1, the third 2.
      var result = ObjectId;
      ObjectId++;
      return result;
    }

    /// <summary>
    /// Gets the analytical node by unique id.
    /// </summary>
    /// <param name="uniqueId">The unique id.</param>
    /// <returns>AnalyticalNode.</returns>
    public static AnalyticalNode GetAnalyticalNodeByUId(int uniqueId)
    {
      Tuple<int, string, object, bool> itemFound;
      // A dictionary lookup by unique id. Because of the "as" cast, null means either that no
      // entry exists or that the entry holds an object of another type.
      if (ObjectsDictionary.TryGetValue(uniqueId, out itemFound))
        return itemFound.Item3 as AnalyticalNode;

      return null;
    }

    /// <summary>
    /// Gets the analytical Bar by unique id.
    /// </summary>
    /// <param name="uniqueId">The unique id.</param>
    /// <returns>AnalyticalBar.</returns>
    public static AnalyticalBar GetAnalyticalBarByUId(int uniqueId)
    {
      Tuple<int, string, object, bool> itemFound;
      if(ObjectsDictionary.TryGetValue(uniqueId, out itemFound))
        return itemFound.Item3 as AnalyticalBar;

      return null;
    }

    /// <summary>
    /// Gets the analytical Load Case by unique id.
    /// </summary>
    /// <param name="uniqueId">The unique id.</param>
    /// <returns>LoadCase.</returns>
    public static LoadCase GetAnalyticalCaseByUId(int uniqueId)
    {
      Tuple<int, string, object, bool> itemFound;
      if(ObjectsDictionary.TryGetValue(uniqueId, out itemFound))
        return itemFound.Item3 as LoadCase;

      return null;
    }

   /// <summary>
   /// Gets the object found by the uid found.
   /// </summary>
   /// <param name="uniqueId">The unique id.</param>
   /// <returns>Object that can be casted to a specified type.</returns>
   internal static object GetAnalyticalObjectByUId(int uniqueId)
    {
      Tuple<int, string, object, bool> itemFound;
      if (ObjectsDictionary.TryGetValue(uniqueId, out itemFound))
        return itemFound.Item3;

      return null;
    }

    /// <summary>
    /// Gets the analytical node by rsa id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>AnalyticalNode.</returns>
    public static AnalyticalNode GetAnalyticalNodeByRSAId(int id)
    {
      // Lookups by RSA id scan every entry. The type tag is part of the key, because the same RSA
      // id may be registered under different tags.
      return GetAnalyticalObjectByRSAIdAndType(id, "Node") as AnalyticalNode;
    }

    /// <summary>
    /// Gets the analytical Bar by rsa id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>AnalyticalBar.</returns>
    public static AnalyticalBar GetAnalyticalBarByRSAId(int id)
    {
      return GetAnalyticalObjectByRSAIdAndType(id, "Bar") as AnalyticalBar;
    }

    /// <summary>
    /// Gets the analytical Load Case by rsa id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>LoadCase.</returns>
    public static LoadCase GetAnalyticalCaseByRSAId(int id)
    {
      return GetAnalyticalObjectByRSAIdAndType(id, "Case") as LoadCase;
    }

    /// <summary>
    /// Gets the analytical Point Load by rsa id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>PointLoad.</returns>
    public static PointLoad GetAnalyticalPointLoadByRSAId(int id)
    {
      return GetAnalyticalObjectByRSAIdAndType(id, "PointLoad") as PointLoad;
    }

    /// <summary>
    /// Gets the analytical Uniform Load by rsa id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>UniformLoad.</returns>
    public static UniformLoad GetAnalyticalUniformLoadByRSAId(int id)
    {
      return GetAnalyticalObjectByRSAIdAndType(id, "UniformLoad") as UniformLoad;
    }

    /// <summary>
    /// Gets the analytical Point Loads.
    /// </summary>
    /// <returns>List of PointLoad.</returns>
    public static List<PointLoad> GetAnalyticalPointLoads()
    {
      // The helper converts with "as", so an entry tagged "PointLoad" that holds another type
      // appears in this list as null.
      return GetAnalyticalObjectByType("PointLoad").Cast<PointLoad>().ToList();
    }

    /// <summary>
    /// Gets the analytical Uniform Loads.
    /// </summary>
    /// <returns>List of UniformLoad.</returns>
    public static List<UniformLoad> GetAnalyticalUniformLoads()
    {
      return GetAnalyticalObjectByType("UniformLoad").Cast<UniformLoad>().ToList();
    }

    /// <summary>
    /// Gets the analytical object by type.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <returns>List of objects that can be casted to a specified type.</returns>
    private static List<object> GetAnalyticalObjectByType(string type)
    {
      // Results follow dictionary enumeration order. An unknown tag yields an empty list.
      var foundObjects = new List<object>();
      foreach (KeyValuePair<int, Tuple<int, string, object, bool>> elementI in ObjectsDictionary)
        {
          // An entry needs both a matching tag and one of the five known cases. Any other tag is
          // skipped.
          if (elementI.Value.Item2 == type)
            switch (type)
            {
              case "Node":
                var node = elementI.Value.Item3 as AnalyticalNode;
                foundObjects.Add(node);
                break;
              case "Bar":
                var bar = elementI.Value.Item3 as AnalyticalBar;
                foundObjects.Add(bar);
                break;
              case "Case":
                var loadCase = elementI.Value.Item3 as LoadCase;
                foundObjects.Add(loadCase);
                break;
              case "PointLoad":
                var pointLoad = elementI.Value.Item3 as PointLoad;
                foundObjects.Add(pointLoad);
                break;
              case "UniformLoad":
                var uniformLoad = elementI.Value.Item3 as UniformLoad;
                foundObjects.Add(uniformLoad);
                break;
              }
        }

      return foundObjects;
    }

    
      /// <summary>
      /// Gets the analytical object by RSA id and type.
      /// </summary>
      /// <param name="id">The id.</param>
      /// <param name="type">The type.</param>
      /// <returns>The objects that  the RSA id and tape matches</returns>
    private static object GetAnalyticalObjectByRSAIdAndType(int id, string type)
    {
      // The first match in enumeration order wins. Entries are keyed by unique id, so two entries
      // with the same tag and RSA id can coexist, and which one is returned depends on dictionary
      // order.
      foreach (KeyValuePair<int, Tuple<int, string, object, bool>> elementI in ObjectsDictionary)
        {
          if (elementI.Value.Item2 == type)
            switch (type)
            {
            case "Node":
              var node = elementI.Value.Item3 as AnalyticalNode;
              if (node.Id == id)
                return node;
              break;
            case "Bar":
               var bar = elementI.Value.Item3 as AnalyticalBar;
              if (bar.Id == id)
                return bar;
              break;
              case "Case":
                var loadCase = elementI.Value.Item3 as LoadCase;
              if (loadCase.Id == id)
                return loadCase;
                break;
              case "PointLoad":
                var pointLoad = elementI.Value.Item3 as PointLoad;
              if (pointLoad.Id == id)
                return pointLoad;
                break;
              case "UniformLoad":
                var uniformLoad = elementI.Value.Item3 as UniformLoad;
              if (uniformLoad.Id == id)
                return uniformLoad;
                break;
              }
        }

      return null;
    }
    /// <summary>
    /// Gets the unique id of the analytical node by rsa id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>Int that represents the unique ID</returns>
    public static int GetAnalyticalNodeUIdByRSAId(int id)
    {
      return GetUIdByRSAIdAndType(id, "Node");
    }

    /// <summary>
    /// Gets the unique id of the analytical Bar by rsa id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>Int that represents the unique ID</returns>
    public static int GetAnalyticalBarUIdByRSAId(int id)
    {
      return GetUIdByRSAIdAndType(id, "Bar");
    }

    /// <summary>
    /// Gets the unique id of the analytical Load Case by rsa id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>Int that represents the unique ID</returns>
    public static int GetAnalyticalCaseUIdByRSAId(int id)
    {
      return GetUIdByRSAIdAndType(id, "Case");
    }

    /// <summary>
    /// Gets the unique id of the analytical Point Load by rsa id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>Int that represents the unique ID</returns>
    public static int GetAnalyticalPointLoadUIdByRSAId(int id)
    {
      return GetUIdByRSAIdAndType(id, "PointLoad");
    }

    /// <summary>
    /// Gets the unique id of the analytical Uniform Load by rsa id.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>Int that represents the unique ID</returns>
    public static int GetAnalyticalUniformLoadUIdByRSAId(int id)
    {
      return GetUIdByRSAIdAndType(id, "UniformLoad");
    }


    /// <summary>
    /// Gets the unique id by rsa id and type.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <param name="type">The type.</param>
    /// <returns>Int that represents the unique ID</returns>
    private static int GetUIdByRSAIdAndType(int id, string type)
    {
      // Returns the dictionary key, not the RSA id. The -1 for "not found" cannot clash with ids
      // handed out by GetNextUnusedObjectId, which start at 0.
      foreach (KeyValuePair<int, Tuple<int, string, object, bool>> elementI in ObjectsDictionary)
        {
          if (elementI.Value.Item2 == type)
            switch (type)
            {
            case "Node":
              var node = elementI.Value.Item3 as AnalyticalNode;
              if (node.Id == id)
                return elementI.Key;
              break;
            case "Bar":
               var bar = elementI.Value.Item3 as AnalyticalBar;
              if (bar.Id == id)
                return elementI.Key;
              break;
              case "Case":
                var loadCase = elementI.Value.Item3 as LoadCase;
              if (loadCase.Id == id)
                return elementI.Key;
                break;
              case "PointLoad":
                var pointLoad = elementI.Value.Item3 as PointLoad;
              if (pointLoad.Id == id)
                return elementI.Key;
                break;
              case "UniformLoad":
                var uniformLoad = elementI.Value.Item3 as UniformLoad;
              if (uniformLoad.Id == id)
                return elementI.Key;
                break;
              }
        }
        return -1;
    }


    /// <summary>
    ///   Verifies if the element can modifiable
    /// </summary>
    /// <param name="id"> The id must be verifiable.</param>
    /// <param name="type">The type must be verifiable.</param>
    /// <returns>1 or 0 for the modifying state, -1 if not found</returns>
    public static int IsAllowToModifyByRSAIdAndType(int id, string type)
      {
      // Item4 converts to 1 for true and 0 for false. -1 means no entry matched both the tag and
      // the RSA id.
      foreach (KeyValuePair<int, Tuple<int, string, object, bool>> elementI in ObjectsDictionary)
        {
        if (elementI.Value.Item2 == type)
          {
          switch (type)
            {
            case "Node":
              var node = elementI.Value.Item3 as AnalyticalNode;
              if (node.Id == id)
                return Convert.ToInt32(elementI.Value.Item4);
              break;
            case "Bar":
              var bar = elementI.Value.Item3 as AnalyticalBar;
              if (bar.Id == id)
                return Convert.ToInt32(elementI.Value.Item4);
              break;
            case "Case":
              var loadCase = elementI.Value.Item3 as LoadCase;
              if (loadCase.Id == id)
                return Convert.ToInt32(elementI.Value.Item4);
              break;
            case "PointLoad":
              var pointLoad = elementI.Value.Item3 as PointLoad;
              if (pointLoad.Id == id)
                return Convert.ToInt32(elementI.Value.Item4);
              break;
            case "UniformLoad":
              var uniformLoad = elementI.Value.Item3 as UniformLoad;
              if (uniformLoad.Id == id)
                return Convert.ToInt32(elementI.Value.Item4);
              break;
            }
          }
        }

      return -1;
      }
    
     /// <summary>
     ///   Verifies if the element can modifiable
     /// </summary>
     /// <param name="uid">The unique Id must be verifiable.</param>
     /// <param name="type">The type must be verifiable.</param>
     /// <returns>1 or 0 for the modifying state, -1 if not found</returns>
    public static int IsAllowToModifyUIDAndType(int uid, string type)
      {
      foreach (KeyValuePair<int, Tuple<int, string, object, bool>> elementI in ObjectsDictionary)
        {
        // Both the key and the tag must match. A correct unique id registered under a different
        // tag returns -1, as does any tag outside the five known ones.
        if (elementI.Key == uid && elementI.Value.Item2 == type)
          {
          switch (type)
            {
            case "Node":
            case "Bar":
            case "Case":
            case "PointLoad":
            case "UniformLoad":
              return Convert.ToInt32(elementI.Value.Item4);
            }
          }
        }

      return -1;
      }
    /// <summary>
    /// Registers the specified node.
    /// </summary>
    /// <param name="node">The node.</param>
    public static void RegisterNode(AnalyticalNode node)
    {
      // All Register* methods store a modifying state of true.
      RegisterObject(node.UniqueId, node.Id, "Node", node, true);
    }

    /// <summary>
    /// Registers the specified Bar.
    /// </summary>
    /// <param name="bar">The Bar.</param>
    public static void RegisterBar(AnalyticalBar bar)
    {
      RegisterObject(bar.UniqueId, bar.Id, "Bar", bar, true);
    }

    /// <summary>
    /// Registers the specified Load Case.
    /// </summary>
    /// <param name="loadCase">The Load Case.</param>
    public static void RegisterCase(LoadCase loadCase)
    {
      RegisterObject(loadCase.UniqueId, loadCase.Id, "Case", loadCase, true);
    }

    /// <summary>
    /// Registers the specified Point Load.
    /// </summary>
    /// <param name="pointLoad">The Point Load.</param>
    public static void RegisterPointLoad(PointLoad pointLoad)
    {
      RegisterObject(pointLoad.UniqueId, pointLoad.Id, "PointLoad", pointLoad, true);
    }

    /// <summary>
    /// Registers the specified Uniform Load.
    /// </summary>
    /// <param name="uniformLoad">The Uniform Load.</param>
    public static void RegisterUniformLoad(UniformLoad uniformLoad)
    {
      RegisterObject(uniformLoad.UniqueId, uniformLoad.Id, "UniformLoad", uniformLoad, true);
    }

    /// <summary>
    /// Registers the specified Point Load.
    /// </summary>
    /// <param name="pointLoad">The Point Load.</param>
    public static void ReorderAndRegisterPointLoad(PointLoad pointLoad)
    {
      // The Reorder* variants store false, so the IsAllowToModify* methods return 0 for these
      // entries until they are registered again.
      RegisterObject(pointLoad.UniqueId, pointLoad.Id, "PointLoad", pointLoad, false);
    }

    /// <summary>
    /// Registers the specified Uniform Load.
    /// </summary>
    /// <param name="uniformLoad">The Uniform Load.</param>
    public static void ReorderAndRegisterUniformLoad(UniformLoad uniformLoad)
    {
      RegisterObject(uniformLoad.UniqueId, uniformLoad.Id, "UniformLoad", uniformLoad, false);
    }
    
      /// <summary>
      /// The register current object or load in use in thw application in use
      /// </summary>
      /// <param name="uniqueId">The unique id.</param>
      /// <param name="id">The RSA id.</param>
      /// <param name="type">The type.</param>
      /// <param name="obj">The dynamo object.</param>
      /// <param name="state">The state of modifying.</param>
    private static void RegisterObject(int uniqueId, int id, string type, Object obj, bool state)
    {
      // Re-registering a unique id replaces the whole tuple. The tag, object and state from the
      // earlier registration are not kept, so a later Register* call turns a false state back to
      // true.
      if (ObjectsDictionary.ContainsKey(uniqueId))
      {
        ObjectsDictionary[uniqueId] = new Tuple<int, string, object, bool>(id, type, obj, state);
      }
      else
      {
        ObjectsDictionary.Add(uniqueId, new Tuple<int, string, object,bool>(id, type, obj, state));
      }
      // Raised even if the new tuple equals the old one.
      HasChanged = true;
    }

    /// <summary>
    /// Removes the object in manager by u id.
    /// </summary>
    /// <param name="uniqueId">The unique id.</param>
    public static void RemoveObjectByUId(int uniqueId)
    {
      // A missing key is a no-op.
      if (ObjectsDictionary.ContainsKey(uniqueId))
        ObjectsDictionary.Remove(uniqueId);
    }

    /// <summary>
    /// Objects dictionary: key is the UniqueID, value is a Tuple of RSA id, type, object and modifying state
    /// </summary>
    public static Dictionary<int, Tuple<int, string, object, bool>> ObjectsDictionary = new Dictionary<int, Tuple<int, string, object, bool>>();
    }
  }
