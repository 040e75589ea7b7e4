/*
 * Builds RobotSelection objects of a given Robot object type, either from one id or from a list of
 * ids. Every typed helper only fixes the object type and delegates to one of two methods. Those
 * methods create a new selection of that type from the structure's selection collection and fill
 * it by parsing the ids as selection text.
 */
using System.Collections.Generic;
using System.Linq;

using RobotOM;

using Autodesk.DesignScript.Runtime;
namespace DynamoSimulation.RSA
{
    class RSASelectionUtils
    {
        /// <summary>
        /// Set ONE selection by the type of object.
        /// </summary>
        /// <param name="id">Id of the specific object.</param>
        /// <param name="objectType">The type of the specific object.</param>
        /// <returns>RobotSelection for ONE object.</returns>
        #region Internal Methods
        internal static RobotSelection SetBarSelection(int id)
        {
            return SetRSAObjectSelection(id, IRobotObjectType.I_OT_BAR);
        }
        internal static RobotSelection SetCaseSelection(int id)
        {
            return SetRSAObjectSelection(id, IRobotObjectType.I_OT_CASE);
        }
        internal static RobotSelection SetNodeSelection(int id)
        {
            return SetRSAObjectSelection(id, IRobotObjectType.I_OT_NODE);
        }
        internal static RobotSelection SetPanelSelection(int id)
        {
            return SetRSAObjectSelection(id, IRobotObjectType.I_OT_PANEL);
        }
        internal static RobotSelection SetObjectSelection(int id)
        {
            return SetRSAObjectSelection(id, IRobotObjectType.I_OT_OBJECT);
        }

        /// <summary>
        /// Each call creates a new selection, so callers never share selection state between calls.
        /// </summary>
        internal static RobotSelection SetRSAObjectSelection(int id, IRobotObjectType objectType)
        {
            RobotSelection selection = RSACore.RSAInstance.RSAStructure.Selections.Create(objectType);
            // A single id becomes its decimal text, so 12 becomes "12".
            selection.FromText(id.ToString());
            return selection;
        }

        internal static RobotSelection SetBarsSelection(List<int> ids)
        {
            return SetRSAObjectsSelection(ids, IRobotObjectType.I_OT_BAR);
        }
        internal static RobotSelection SetCasesSelection(List<int> ids)
        {
            return SetRSAObjectsSelection(ids, IRobotObjectType.I_OT_CASE);
        }
        internal static RobotSelection SetNodesSelection(List<int> ids)
        {
            return SetRSAObjectsSelection(ids, IRobotObjectType.I_OT_NODE);
        }
        internal static RobotSelection SetPanelsSelection(List<int> ids)
        {
            return SetRSAObjectsSelection(ids, IRobotObjectType.I_OT_PANEL);
        }
        internal static RobotSelection SetObjectsSelection(List<int> ids)
        {
            return SetRSAObjectsSelection(ids, IRobotObjectType.I_OT_OBJECT);
        }
        internal static RobotSelection SetRSAObjectsSelection(List<int> ids, IRobotObjectType objectType)
        {
            RobotSelection selection = RSACore.RSAInstance.RSAStructure.Selections.Create(objectType);
            // Ids are joined with spaces, so [3, 7, 9] becomes the text "3 7 9". Callers such as
            // the attribute and case helpers then read the selection's Count to decide whether to
            // proceed.
            selection.FromText(string.Join(" ", ids));
            return selection;
        }

        #endregion
    }
}
