using System.Collections.Generic;
using DynamoServices;
using RobotOM;
using DynamoSimulation.RSA.AnalyticalModel;


namespace DynamoSimulation.RSA
  {
    /// <summary>
    /// Reference to which node should be modified in a given bar.
    /// The ID is the RSA ID of this node's bar
    /// According to RSA API in a given bar has two nodes 
    /// Begin (1) which should be considered the node bar's first index in the Nodes list  and 
    /// End (2) which should be considered the node bar's second index in the Nodes list
    /// </summary>
    internal class SyncNode
    {
    /// <summary>
    /// Gets or sets the node identifier for rsa model to be modified
    /// </summary>
    ///  <value>The node identifier.</value>
    internal int Id = -1;

    /// <summary>
    /// Gets or sets a three item array that represents the X, Y, Z (in this order) of this node.
    /// </summary>
    /// <value>
    /// The data.
    /// </value>
    internal double[] Data = new double[3];
    }

    /// <summary>
    /// A bar holds no coordinates. It reaches its ends only through the node ids at indices 1 and
    /// 2, so those must name nodes of the same RSA model.
    /// </summary>
    internal class SyncBar
    {

    /// <summary>
    /// Gets or sets a three item array that represents the rsaId (at index 0), StartNodeId (at index 1) and EndNodeId (at index 2).
    /// </summary>
    /// <value>
    /// The data.
    /// </value>
    internal int[] Data = new int[3];
    }

    /// <summary>
    /// Name starts as an empty string, not null, so it can be read before it is set.
    /// </summary>
    internal class SyncCase
    {
    /// <summary>
    /// Gets or sets the data.
    /// </summary>
    /// <value>
    /// The data.
    /// </value>
    internal int[] Data = new int[3];
    /// <summary>
    /// Gets or sets the name of the Case.
    /// </summary>
    /// <value>
    /// The data.
    /// </value>
    internal string Name = string.Empty;
    }

    /// <summary>
    /// IDs and Data are fixed-size arrays that are filled slot by slot. NodeIds starts empty and
    /// grows by one per node the load acts on.
    /// </summary>
    internal class SyncPointLoad
    {
    /// <summary>
    /// Gets or sets the IDs of this object for RSA Model
    /// </summary>
    /// <value>
    /// The data.
    /// </value>
    internal int[] IDs = new int[2];

    /// <summary>
    /// Gets or sets the IDs of the nodes this load is applied to
    /// </summary>
    /// <value>
    /// The data.
    /// </value>
    internal List<int> NodeIds = new List<int>(0);
    /// <summary>
    /// Gets or sets the data.
    /// </summary>
    /// <value>
    /// The data.
    /// </value>
    internal double[] Data = new double[6];
    }

    /// <summary>
    /// This class has the same layout as the point load, but BarIds lists bars instead of nodes.
    /// </summary>
    internal class SyncUniformLoad
    {
    /// <summary>
    /// Gets or sets the IDs of this object for RSA Model
    /// </summary>
    /// <value>
    /// The data.
    /// </value>
    internal int[] IDs = new int[2];
    /// <summary>
    /// Gets or sets the IDs of the bars this load is applied to
    /// </summary>
    /// <value>
    /// The data.
    /// </value>
    internal List<int> BarIds = new List<int>(0);
    /// <summary>
    /// Gets or sets the data.
    /// </summary>
    /// <value>
    /// The data.
    /// </value>
    internal double[] Data = new double[6];
    }
}
