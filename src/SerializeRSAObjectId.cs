/*
 * Stores the id, unique id and a type tag of a node, bar, load case, point load or uniform load,
 * so they can be saved and restored through .NET serialization. Each Set method copies the two ids
 * from the given object and assigns a fixed tag. GetObjectData writes the three values under keys
 * that the deserialization constructor reads back under the same names.
 */
using System;
using Autodesk.DesignScript.Runtime;
using DynamoSimulation.RSA.AnalyticalModel;
using DynamoSimulation.RSA.AnalyticalModel.Loads;

namespace DynamoSimulation.RSA
{
    [Serializable]
    [IsVisibleInDynamoLibrary(false)]
    public class SerializeRSAObjectId : System.Runtime.Serialization.ISerializable
    {
        public int ObjectId { get; set; }
        public string ObjectType { get; set; }
        public int ObjectUniqueId { get; set; }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
                                     System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("ObjectId", ObjectId, typeof(Int32));
            info.AddValue("ObjectUniqueId", ObjectUniqueId, typeof(Int32));
            info.AddValue("ObjectType", ObjectType, typeof(String));
        }

        /// <summary>
        /// Both ids start at Int32.MinValue until a Set method runs.
        /// </summary>
        internal SerializeRSAObjectId()
        {
            ObjectId = Int32.MinValue;
            ObjectUniqueId = Int32.MinValue;
            ObjectType = "";
        }

        /// <summary>
        /// Key names and types must match those written in GetObjectData. A missing key makes
        /// GetValue throw a SerializationException.
        /// </summary>
        internal SerializeRSAObjectId(System.Runtime.Serialization.SerializationInfo info, 
            System.Runtime.Serialization.StreamingContext context)
        {
            ObjectId = (Int32)info.GetValue("ObjectId", typeof(Int32));
            ObjectUniqueId = (Int32)info.GetValue("ObjectUniqueId", typeof(Int32));
            ObjectType = (String)info.GetValue("ObjectType", typeof(String));
        }

        /// <summary>
        /// The parameter order is id, unique id, then tag, while the fields are assigned in a
        /// different order, which has no effect on the result.
        /// </summary>
        void SetValues(int objectId,int objectUniqueId,string objectType)
        {
            ObjectId = objectId;
            ObjectType = objectType;
            ObjectUniqueId = objectUniqueId;
        }
        
        public void SetNode(AnalyticalNode node)
        {
            // Passing null throws a NullReferenceException when node.Id is read; the same holds
            // for the other Set methods.
            SetValues(node.Id,node.UniqueId, "Node");
        }
        public void SetBar(AnalyticalBar bar)
        {
            SetValues(bar.Id,bar.UniqueId, "Bar");
        }
        public void SetCase(LoadCase loadCase)
        {
            SetValues(loadCase.Id,loadCase.UniqueId, "Case");
        }
        public void SetPointLoad(PointLoad pointLoad)
        {
            SetValues(pointLoad.Id,pointLoad.UniqueId, "PointLoad");
        }
        public void SetUniformLoad(UniformLoad uniformLoad)
        {
            SetValues(uniformLoad.Id,uniformLoad.UniqueId, "UniformLoad");
        }
    }
}
