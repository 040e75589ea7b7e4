/*
 * Applies named RSA attributes to existing objects: sections, materials, releases, offsets,
 * members and cables to bars, and supports, releases, rigid links and node compatibility to nodes.
 * Each method passes the name, an AttributeTypes code cast to int and the object ids to
 * RSAAttributesUtils. A null or empty name is rejected with ArgumentException before any call is
 * made, and a false result is turned into a general Exception. On success the same object or list
 * passed in is returned, so the AnalyticalBar setters can hand it straight back for chaining. The
 * list forms gather the ids first and make one SetAttributesByIds call for the whole list.
 */
using System;
using System.Collections.Generic;

namespace DynamoSimulation.RSA.AnalyticalModel
{
    /// <summary>
    /// Stateless helper: every method is static and works only from the name string and the RSA ids
    /// of the objects passed in.
    /// </summary>
    internal class AnalyticalAttributes
    {
        /// <summary>
        /// Applies the named section to one bar through its RSA Id. The AnalyticalBar object itself
        /// is not changed; it is only returned so callers can chain further Set calls.
        /// </summary>
        internal static AnalyticalBar SetSection(string name, AnalyticalBar bar)
        {
            // Checked before touching RSA, so an empty name never reaches RSAAttributesUtils.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect section name");

            // The int value of AttributeTypes.Section selects which kind of attribute
            // RSAAttributesUtils assigns. A false result becomes the exception below.
            if (RSAAttributesUtils.SetAttributesById(name, (int)AttributeTypes.Section, bar.Id))
            {
                return bar;
            }
            else
                throw new Exception("Impossible to apply this section to the bar " + bar.Id + ", please ensure that that the section named " + name + " exists in RSA document");
        }

        /// <summary>
        /// Batch form: builds the id list in input order and applies the section in a single call.
        /// Success is reported for the whole list, or the method throws. An empty bars list still
        /// makes the call, with an empty id list.
        /// </summary>
        internal static List<AnalyticalBar> SetSections(string name, List<AnalyticalBar> bars)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect section name");

            // Ids are copied out because RSAAttributesUtils takes plain RSA bar ids, not
            // AnalyticalBar objects. A null entry in bars throws NullReferenceException at the Add
            // below.
            List<int> barIds = new List<int>();
            foreach (AnalyticalBar bar in bars)
                barIds.Add(bar.Id);

            if (RSAAttributesUtils.SetAttributesByIds(name, (int)AttributeTypes.Section, barIds))
            {
                return bars;
            }
            else
                throw new Exception("Impossible to apply this section to this list of  bars, please ensure that that the section named " + name + " exists in RSA document");
        }

        /// <summary>
        /// Same pattern as SetSection, but AttributeTypes.Material selects material assignment for
        /// the bar's Id.
        /// </summary>
        internal static AnalyticalBar SetMaterial(string name, AnalyticalBar bar)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect material name");

            if (RSAAttributesUtils.SetAttributesById(name, (int)AttributeTypes.Material, bar.Id))
            {
                return bar;
            }
            else
                throw new Exception("Impossible to apply this material to the bar " + bar.Id + ", please ensure that the material named " + name + " exists in RSA document");
        }

        /// <summary>
        /// Material form of SetSections: one SetAttributesByIds call with AttributeTypes.Material
        /// for all collected bar ids.
        /// </summary>
        internal static List<AnalyticalBar> SetMaterials(string name, List<AnalyticalBar> bars)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect section name");
            List<int> barIds = new List<int>();
            foreach (AnalyticalBar bar in bars)
                barIds.Add(bar.Id);

            if (RSAAttributesUtils.SetAttributesByIds(name, (int)AttributeTypes.Material, barIds))
            {
                return bars;
            }
            else
                throw new Exception("Impossible to apply this section to this list of  bars, please ensure that that the section named " + name + " exists in RSA document");
        }

        /// <summary>
        /// Bar release uses AttributeTypes.BarRelease. That code differs from the node-level
        /// AttributeTypes.Release used by the AnalyticalNode overload of SetRelease further down;
        /// the overload is picked by argument type.
        /// </summary>
        internal static AnalyticalBar SetRelease(string name, AnalyticalBar bar)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect bar release name");

            if (RSAAttributesUtils.SetAttributesById(name, (int)AttributeTypes.BarRelease, bar.Id))
            {
                return bar;
            }
            else
                throw new Exception("Impossible to apply this release settings to the bar " + bar.Id + ", please ensure that the release named " + name + " exists in RSA document");
        }

        /// <summary>
        /// Batch bar release. Like the other list forms, it returns the caller's own list instance
        /// on success.
        /// </summary>
        internal static List<AnalyticalBar> SetReleases(string name, List<AnalyticalBar> bars)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect bar release name");
            List<int> barIds = new List<int>();
            foreach (AnalyticalBar bar in bars)
                barIds.Add(bar.Id);

            if (RSAAttributesUtils.SetAttributesByIds(name, (int)AttributeTypes.BarRelease, barIds))
            {
                return bars;
            }
            else
                throw new Exception("Impossible to apply this release settings to this list of  bars, please ensure that the release named " + name + " exists in RSA document");
        }

        /// <summary>
        /// Applies a bar offset by name through AttributeTypes.BarOffset, with the same empty-name
        /// and false-result handling as the other bar setters.
        /// </summary>
        internal static AnalyticalBar SetOffset(string name, AnalyticalBar bar)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect offset name");

            if (RSAAttributesUtils.SetAttributesById(name, (int)AttributeTypes.BarOffset, bar.Id))
            {
                return bar;
            }
            else
                throw new Exception("Impossible to apply this offset to the bar " + bar.Id + ", please ensure that that the offset named " + name + " exists in RSA document");
        }

        internal static List<AnalyticalBar> SetOffsets(string name, List<AnalyticalBar> bars)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect offset name");

            List<int> barIds = new List<int>();
            foreach (AnalyticalBar bar in bars)
                barIds.Add(bar.Id);

            if (RSAAttributesUtils.SetAttributesByIds(name, (int)AttributeTypes.BarOffset, barIds))
            {
                return bars;
            }
            else
                throw new Exception("Impossible to apply this offset to this list of  bars, please ensure that that the offset named " + name + " exists in RSA document");
        }

        /// <summary>
        /// Assigns the named member through AttributeTypes.Member. Nothing is stored on the
        /// AnalyticalBar, so the assignment exists only in RSA.
        /// </summary>
        internal static AnalyticalBar SetMember(string name, AnalyticalBar bar)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect member name");

            if (RSAAttributesUtils.SetAttributesById(name, (int)AttributeTypes.Member, bar.Id))
            {
                return bar;
            }
            else
                throw new Exception("Impossible to apply this member to the bar " + bar.Id + ", please ensure that the member named " + name + " exists in RSA document");
        }

        internal static List<AnalyticalBar> SetMembers(string name, List<AnalyticalBar> bars)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect member name");

            List<int> barIds = new List<int>();
            foreach (AnalyticalBar bar in bars)
                barIds.Add(bar.Id);

            if (RSAAttributesUtils.SetAttributesByIds(name, (int)AttributeTypes.Member, barIds))
            {
                return bars;
            }
            else
                throw new Exception("Impossible to apply this member to this list of  bars, please ensure that the member named " + name + " exists in RSA document");
        }

        /// <summary>
        /// Cable assignment uses the same bar Id as the other bar attributes, with
        /// AttributeTypes.Cable selecting the kind.
        /// </summary>
        internal static AnalyticalBar SetCable(string name, AnalyticalBar bar)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect cable name");

            if (RSAAttributesUtils.SetAttributesById(name, (int)AttributeTypes.Cable, bar.Id))
            {
                return bar;
            }
            else
                throw new Exception("Impossible to apply this release settings to the cable " + bar.Id + ", please ensure that the cable named " + name + " exists in RSA document");
        }

        internal static List<AnalyticalBar> SetCables(string name, List<AnalyticalBar> bars)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect cable name");

            List<int> barIds = new List<int>();
            foreach (AnalyticalBar bar in bars)
                barIds.Add(bar.Id);

            if (RSAAttributesUtils.SetAttributesByIds(name, (int)AttributeTypes.Cable, barIds))
            {
                return bars;
            }
            else
                throw new Exception("Impossible to apply this release settings to this list of  bars, please ensure that the cable named " + name + " exists in RSA document");
        }

        /// <summary>
        /// Node attributes follow the same contract but pass the AnalyticalNode Id. The message is
        /// built with String.Format, so the label "support" fills both {0} slots.
        /// </summary>
        internal static AnalyticalNode SetSupport(string name, AnalyticalNode node)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect support name");

            if (RSAAttributesUtils.SetAttributesById(name, (int)AttributeTypes.Support, node.Id))
            {
                return node;
            }
            else
                throw new Exception(String.Format("Impossible to apply this {0} to the node {1}, please ensure that that the {0} named {2} exists in RSA document", "support", node.Id, name));
        }

        /// <summary>
        /// Batch supports: the nodes are identified only by their RSA Id, collected in input order.
        /// </summary>
        internal static List<AnalyticalNode> SetSupports(string name, List<AnalyticalNode> nodes)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect support name");
            List<int> nodeIds = new List<int>();
            foreach (AnalyticalNode node in nodes)
                nodeIds.Add(node.Id);

            if (RSAAttributesUtils.SetAttributesByIds(name, (int)AttributeTypes.Support, nodeIds))
            {
                return nodes;
            }
            else
                throw new Exception("Impossible to apply this support settings to this list of  nodes, please ensure that the support named " + name + " exists in RSA document");
        }

        /// <summary>
        /// For an AnalyticalNode, AttributeTypes.Release is used rather than BarRelease. This class
        /// offers no list form for node releases, rigid links or node compatibility, so these are
        /// applied one node at a time.
        /// </summary>
        internal static AnalyticalNode SetRelease(string name, AnalyticalNode node)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect release name");

            if (RSAAttributesUtils.SetAttributesById(name, (int)AttributeTypes.Release, node.Id))
                return node;
            else
                throw new Exception(String.Format("Impossible to apply this {0} to the node {1}, please ensure that that the {0} named {2} exists in RSA document", "release", node.Id, name));
        }

        /// <summary>
        /// Rigid link by name through AttributeTypes.RigidLink, for a single node.
        /// </summary>
        internal static AnalyticalNode SetRigidLink(string name, AnalyticalNode node)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect rigid link name");

            if (RSAAttributesUtils.SetAttributesById(name, (int)AttributeTypes.RigidLink, node.Id))
                return node;
            else
                throw new Exception(String.Format("Impossible to apply this {0} to the node {1}, please ensure that that the {0} named {2} exists in RSA document", "rigid link", node.Id, name));
        }

        /// <summary>
        /// Node compatibility by name through AttributeTypes.NodeCompatibility. The label
        /// "compatible node" is what appears in the failure message.
        /// </summary>
        internal static AnalyticalNode SetNodeCompatibility(string name, AnalyticalNode node)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Incorrect compatible node name");

            if (RSAAttributesUtils.SetAttributesById(name, (int)AttributeTypes.NodeCompatibility, node.Id))
                return node;
            else
                throw new Exception(String.Format("Impossible to apply this {0} to the node {1}, please ensure that that the {0} named {2} exists in RSA document", "compatible node", node.Id, name));
        }
    }
}
