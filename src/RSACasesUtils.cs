using System;
using System.Collections.Generic;
using System.Linq;

using RobotOM;

using Autodesk.DesignScript.Runtime;
using DynamoSimulation.RSA.AnalyticalModel;

namespace DynamoSimulation.RSA
{
    /// <summary>
    /// Static helpers that change cases in the RSA project and mirror each change into the sync
    /// model held by RSACore.RSAInstance.
    /// </summary>
    class RSACasesUtils
    {
        #region Internal Properties

        /// <summary>
        /// A nature's position in this list stands for the integer value of IRobotCaseNature.
        /// IsSameNature reads it that way and Modify writes the index back, so reordering the list
        /// changes both.
        /// </summary>
        internal static List<string> natures = new List<string> { "Dead", "Live", "Wind", "Snow" };

        #endregion

        #region Internal Methods

        internal static bool IsSameNature(IRobotCaseNature rsaNature, string nature)
        {
            // A nature whose integer value lies past the end of the list never matches, so it is
            // reported as different.
            if ((int)rsaNature < natures.Count && natures[(int)rsaNature] == nature) return true;
            else return false;
        }

        /// <summary>
        /// Gets the id of the next available RSA Case.
        /// </summary>
        /// <returns>The id of the next available RSA Case.</returns>
        internal static int GetNextAvailableRSACaseId()
        {
            // Connects to RSA first, so the first call can start the application. EnsureRSA throws
            // rather than returning false when setup fails.
            if (!RSACore.RSAInstance.EnsureRSA()) throw new Exception("Error");
            return RSACore.RSAInstance.RSACases.FreeNumber;
        }

        /// <summary>
        /// Create a new RSA bar.
        /// </summary>
        /// <param name="id">the id of the new rsa bar.</param>
        /// <param name="startNode">the start node of the new rsa bar.</param>
        /// <param name="endNode">the end node of the new rsa bar.</param>
        /// <returns>True if the new RSA bar created successfully. False if failed.</returns>
        internal static bool Create(int id, int startNode, int endNode)
        {
            // The returned RobotBar is NULL, so we can not know whether it is successfully created.
            RSACore.RSAInstance.RSABars.Create(id, startNode, endNode);
            // Creation gives no usable result, so success is judged by whether the bar now exists.
            // The sync model learns of the bar only then.
            if (RSACore.RSAInstance.RSABars.Exist(id) != 0)
            {
                RSACore.RSAInstance.SyncRSADataModel.AddToSyncBars(id, startNode, endNode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Modifies an RSA Case.
        /// </summary>
        /// <param name="id">the id of the RSA Case.</param>
        /// <param name="caseNature">the new nature of the RSA Case.</param>
        /// <param name="caseType">the type of the RSA Case.</param>
        /// <param name="caseName">the new name of the RSA Case.</param>
        /// <returns>true if succeed, false if failed.</returns>
        internal static bool Modify(int id, string caseNature, string caseType, string caseName)
        {
            bool modified = false;
            IRobotCase RSACase = GetRSACaseById(id);
            if (RSACase != null)
            {
                // An unknown nature string leaves the nature untouched, while the name may still
                // change.
                if (!IsSameNature(RSACase.Nature, caseNature) && natures.Contains(caseNature))
                {
                    // The list index becomes the enum value. For example, "Wind" is index 2 and is
                    // written as the nature whose integer value is 2.
                    RSACase.Nature = (IRobotCaseNature)natures.FindIndex(x => x == caseNature);
                    modified = true;
                }

                if (RSACase.Name != caseName)
                {
                    RSACase.Name = caseName;
                    modified = true;
                }

                // The sync model is told only when something changed. The method still returns
                // true for an existing case with nothing to change.
                if (modified)
                {
                    RSACore.RSAInstance.SyncRSADataModel.UpdateSyncCases(RSACase);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delete an existing RSA Case.
        /// </summary>
        /// <param name="id">the id of the RSA Case to be deleted.</param>
        /// <returns>True if deleted successfully. False if failed.</returns>
        internal static bool Delete(int id)
        {
            // Delete returns nothing, so existence is checked before and after. The sync entry
            // goes only once the case is really gone.
            if (RSACore.RSAInstance.RSACases.Exist(id) != 0)
            {
                RSACore.RSAInstance.RSACases.Delete(id);
                if (RSACore.RSAInstance.RSACases.Exist(id) == 0)
                {
                    RSACore.RSAInstance.SyncRSADataModel.RemoveSyncCasesbyId(id);
                    return true;
                }
                return false;
            }
            return false;
        }

        internal static bool Delete(List<int> ids)
        {
            RobotSelection inputsel = RSASelectionUtils.SetCasesSelection(ids);
            // Nothing is deleted unless every id produced a selection entry. A partial match
            // returns false and leaves all cases in place.
            if (inputsel.Count == ids.Count)
            {
                RSACore.RSAInstance.RSACases.DeleteMany(inputsel);
                foreach (int id in ids)
                {
                    RSACore.RSAInstance.SyncRSADataModel.RemoveSyncCasesbyId(id);
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Gets the RSA Case with the specified id.
        /// </summary>
        /// <param name="id">the id of the RSA Case.</param>
        /// <returns>The specified RSA Case, if not found, it returns null.</returns>
        internal static IRobotCase GetRSACaseById(int id)
        {
            return RSACore.RSAInstance.RSACases.Get(id);
        }

        /// <summary>
        /// Create a new RSA Simple Case.
        /// </summary>
        /// <param name="id">the id of the new rsa Simple Case.</param>
        /// <param name="caseNature">the nature of the new rsa Simple Case.</param>
        /// <param name="caseName">the name of the new rsa Simple Case.</param>
        /// <returns>True if the new RSA Simple Case created successfully. False if failed.</returns>
        internal static bool CreateSimpleCase(int id, string caseNature, string caseName)
        {
            // Any nature other than the four named falls back to a permanent case. All simple
            // cases are static linear.
            switch (caseNature)
            {
                case "Dead":
                   RSACore.RSAInstance.RSACases.CreateSimple(id, caseName, IRobotCaseNature.I_CN_PERMANENT, IRobotCaseAnalizeType.I_CAT_STATIC_LINEAR);
                    break;
                case "Live":
                    RSACore.RSAInstance.RSACases.CreateSimple(id, caseName, IRobotCaseNature.I_CN_EXPLOATATION, IRobotCaseAnalizeType.I_CAT_STATIC_LINEAR);
                    break;
                case "Snow":
                    RSACore.RSAInstance.RSACases.CreateSimple(id, caseName, IRobotCaseNature.I_CN_SNOW, IRobotCaseAnalizeType.I_CAT_STATIC_LINEAR);
                    break;
                case "Wind":
                    RSACore.RSAInstance.RSACases.CreateSimple(id, caseName, IRobotCaseNature.I_CN_WIND, IRobotCaseAnalizeType.I_CAT_STATIC_LINEAR);
                    break;
                default:
                    RSACore.RSAInstance.RSACases.CreateSimple(id, caseName, IRobotCaseNature.I_CN_PERMANENT, IRobotCaseAnalizeType.I_CAT_STATIC_LINEAR);
                    break;
            }
            // The returned RobotCase is NULL, so we can not know whether it is successfully created.
            if (RSACore.RSAInstance.RSACases.Exist(id) != 0)
            {
                // The sync model stores caseNature as passed, with the type "Simple".
                RSACore.RSAInstance.SyncRSADataModel.AddToSyncCases(id, caseNature,"Simple", caseName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Create a new RSA Combination Case.
        /// </summary>
        /// <param name="id">the id of the new rsa Combination Case.</param>
        /// <param name="caseNature">the nature of the new rsa Combination Case: ULS or SLS.</param>
        /// <param name="caseName">the name of the new rsa Combination Case.</param>
        /// <returns>True if the new RSA Combination Case created successfully. False if failed.</returns>
        internal static bool CreateCombinationCase(int id, string caseNature, string caseName)
        {
            // Any nature string other than "ULS" produces an SLS combination. The case nature is
            // always accidental.
            RSACore.RSAInstance.RSACases.CreateCombination(id, caseName, caseNature == "ULS" ? IRobotCombinationType.I_CBT_ULS : IRobotCombinationType.I_CBT_SLS, IRobotCaseNature.I_CN_ACCIDENTAL, IRobotCaseAnalizeType.I_CAT_STATIC_LINEAR);

            // The returned RobotCase is NULL, so we can not know whether it is successfully created.
            if (RSACore.RSAInstance.RSACases.Exist(id) != 0)
            {
                RSACore.RSAInstance.SyncRSADataModel.AddToSyncCases(id, caseNature, "Combination", caseName);
                return true;
            }
            return false;
        }


        internal static IRobotCase GetLoadCase(int loadCase)
        {
            return RSACore.RSAInstance.RSACases.Get(loadCase);
        }

        internal static bool IsLoadCaseExist(int loadCase)
        {
            if (RSACore.RSAInstance.RSACases.Exist(loadCase) != 0)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
