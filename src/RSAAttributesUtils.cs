/*
 * Assigns named Robot labels (attributes) to bars and nodes of the connected RSA model, and lists
 * the label names defined for a label type. Each setter first checks the name against the model's
 * available names for that type, then dispatches on the numeric label type. Bar-related types go
 * to bars; support, release, compatibility and rigid link types go to nodes; any other type
 * returns false. The single-id setter labels one object, while the list setter builds a selection
 * through RSASelectionUtils and labels every selected object in one call.
 */
using System;
using System.Collections.Generic;
using System.Runtime;

using RobotOM;

using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using DynamoSimulation.RSA.AnalyticalModel;

namespace DynamoSimulation.RSA
{
    class RSAAttributesUtils
    {
        #region Internal Methods

        /// <summary>
        /// Returns true when the name is a label defined for the type, or when it is "None" for
        /// supports, which the setters treat as removing the support label rather than naming one.
        /// A Find result below 1 is taken as not found.
        /// </summary>
        internal static bool IsAttributesNameAvailableForThisType(string name, int labelType)
        {
            if (labelType == (int)IRobotLabelType.I_LT_SUPPORT && name == "None") return true;
            if (RSACore.RSAInstance.RSALabels.GetAvailableNames((IRobotLabelType)labelType).Find(name, 1) < 1)
                return false;
            return true;
        }


        internal static bool SetAttributesById(string name, int labelType, int id) {
            // Throws when the RSA connection cannot be ensured, before any name check or lookup.
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Error");
            if (!IsAttributesNameAvailableForThisType(name, labelType)) {
                return false;
            }
            switch (labelType)
            {
                case (int)IRobotLabelType.I_LT_BAR_SECTION:
                case (int)AttributeTypes.BarRelease:
                case (int)AttributeTypes.BarOffset:
                case (int)AttributeTypes.Cable:
                case (int)AttributeTypes.Material:
                case (int)AttributeTypes.Member:
                    RobotBar bar = RSABarsUtils.GetRSABarById(id);
                    if (bar != null)
                    {
                        bar.SetLabel((IRobotLabelType)labelType, name);
                        return true;
                    }
                    return false;
                case (int)IRobotLabelType.I_LT_SUPPORT:
                case (int)AttributeTypes.Release:
                case (int)AttributeTypes.NodeCompatibility:
                case (int)AttributeTypes.RigidLink:
                    RobotNode node = RSANodesUtils.GetRSANodeById(id);
                    if (node != null)
                    {
                        // For "None", the support label is removed only if HasLabel reports 1, so
                        // a node that has no support still counts as success.
                        if (name == "None")
                        {
                            if (node.HasLabel(IRobotLabelType.I_LT_SUPPORT) == 1)
                                node.RemoveLabel(IRobotLabelType.I_LT_SUPPORT);
                        }
                        else
                        {
                            node.SetLabel((IRobotLabelType)labelType, name);
                        }
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        internal static bool SetAttributesByIds(string name, int labelType, List<int> ids)
        {
            if (!IsAttributesNameAvailableForThisType(name, labelType))
            {
                return false;
            }
            switch (labelType)
            {
                case (int)IRobotLabelType.I_LT_BAR_SECTION:
                case (int)AttributeTypes.BarRelease:
                case (int)AttributeTypes.BarOffset:
                case (int)AttributeTypes.Cable:
                case (int)AttributeTypes.Material:
                case (int)AttributeTypes.Member:
                    // An empty id list yields an empty selection, so the method returns false
                    // without changing the model.
                    RobotSelection barSelection = RSASelectionUtils.SetBarsSelection(ids);
                    if (barSelection.Count > 0)
                    {
                        RSACore.RSAInstance.RSABars.SetLabel(barSelection, (IRobotLabelType)labelType, name);
                        return true;
                    }
                    return false;
                case (int)IRobotLabelType.I_LT_SUPPORT:
                case (int)AttributeTypes.Release:
                case (int)AttributeTypes.NodeCompatibility:
                case (int)AttributeTypes.RigidLink:
                    RobotSelection nodeSelection = RSASelectionUtils.SetNodesSelection(ids);
                    if (nodeSelection.Count > 0)
                    {
                        // For "None", the ids are handled one by one through SetAttributesById,
                        // which removes the support label per node. Each of those calls re-ensures
                        // the RSA connection and rechecks the name, and their individual results
                        // are ignored.
                        if (name == "None")
                            ids.ForEach(id => SetAttributesById(name, labelType, id));
                        else
                            RSACore.RSAInstance.RSANodes.SetLabel(nodeSelection, (IRobotLabelType)labelType, name);
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        internal static bool GetAttributesByName(string name, int labelType, int id)
        {
            if (!IsAttributesNameAvailableForThisType(name, labelType))
            {
                return false;
            }
            // CreateLike makes a label named "temp" from the named label of this type before the
            // switch runs, whatever the type.
            IRobotLabel label =
                RSACore.RSAInstance.RSAApplication.Project.
                Structure.Labels.CreateLike((IRobotLabelType)labelType, name, "temp");
            IRobotBarSectionData barData = label.Data as IRobotBarSectionData;
            // Only bar section labels are applied, to the bar with the given id. Other types
            // return false after the temporary label has been created.
            switch (labelType)
            {
                case (int)IRobotLabelType.I_LT_BAR_SECTION:
                    RobotBar bar = RSABarsUtils.GetRSABarById(id);
                    if (bar != null)
                    {
                        bar.SetLabel((IRobotLabelType)labelType, name);
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        public static List<string> GetAllRSALabel(int labelType)
        {
            List<string> list = new List<string>();
            RobotNamesArray names = RSACore.RSAInstance.RSALabels.GetAvailableNames((IRobotLabelType)labelType);
            // Names are read with 1-based indices: for Count 3, i runs 1, 2, 3, and an empty array
            // gives an empty list.
            for (int i=1; i<names.Count+1; i++)
            {
                list.Add(names.Get(i));
            }
            return list;
        }

        #endregion
    }
}
