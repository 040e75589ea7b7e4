/*
 * Reads analysis results for bars and nodes from the analysis instance held in
 * RSACore.RSAInstance. Extreme queries build a RobotExtremeParams object and pass it to the
 * extreme-results service's MaxValue or MinValue. That object holds a bar or node selection, a
 * load-case selection and a value type mapped from a result name string. Thin wrappers then take
 * Value, Position, Bar or Case out of the returned RobotExtremeValue. Point queries fetch one
 * force, stress or displacement record for a bar or node and a case, then pick a field using the
 * same name strings. The Check methods validate the instance, ids, cases, calculation status and
 * name, because the query methods validate nothing themselves.
 */
using System;
using System.Collections.Generic;
using DynamoSimulation.RSA.AnalyticalModel;

namespace DynamoSimulation.RSA.RSAResults
{
    /// <summary>
    /// All members are static, and every query reads RSACore.RSAInstance at call time. Results
    /// therefore come from whatever project that instance has open when the call is made.
    /// </summary>
    internal class RSAResultsUtils
    {
        #region Max(BarsResults)

        /// <summary>
        /// Returns the largest value of the named quantity over all the given bars and load cases.
        /// SetBarsExtremeParameters builds a fresh parameter object on every call.
        /// </summary>
        internal static RobotOM.RobotExtremeValue GetBarsResultsMaxValue(string name, List<int> ids, List<int> loadCases)
        {
            return RSACore.RSAInstance.RSAExtremeResults.MaxValue(SetBarsExtremeParameters(name, ids, loadCases));
        }

        /// <summary>
        /// Packs the maximum as (Value, Position, Bar, Case) in that order. Item3 carries the
        /// extreme's Bar field and Item4 its Case field, which tell a caller where the maximum came
        /// from among several bars and cases.
        /// </summary>
        internal static Tuple<double, double, int, int> GetBarMaxValuePositionCase(string name, List<int> ids,
            List<int> loadCases)
        {
            var extremeResults = GetBarsResultsMaxValue(name, ids, loadCases);
            return new Tuple<double, double, int, int>(extremeResults.Value, extremeResults.Position,
                extremeResults.Bar, extremeResults.Case);
        }

        #endregion

        #region Min(BarsResults)

        /// <summary>
        /// Runs the same multi-bar query as the maximum but calls MinValue, so it returns the
        /// smallest value instead of the largest.
        /// </summary>
        internal static RobotOM.RobotExtremeValue GetBarsResultsMinValue(string name, List<int> ids,
            List<int> loadCases)
        {
            return RSACore.RSAInstance.RSAExtremeResults.MinValue(SetBarsExtremeParameters(name, ids, loadCases));
        }

        /// <summary>
        /// Mirrors GetBarMaxValuePositionCase and packs the minimum's Value, Position, Bar and Case
        /// in the same order.
        /// </summary>
        internal static Tuple<double, double, int, int> GetBarMinValuePositionCase(string name, List<int> ids,
            List<int> loadCases)
        {
            var extremeResults = GetBarsResultsMinValue(name, ids, loadCases);
            return new Tuple<double, double, int, int>(extremeResults.Value, extremeResults.Position,
                extremeResults.Bar, extremeResults.Case);
        }

        #endregion

        #region Max(BarResults)

        /// <summary>
        /// Queries one bar under one case. Both selections hold a single entry, so the wrappers
        /// below expose only Value and Position.
        /// </summary>
        internal static RobotOM.RobotExtremeValue GetBarResultsMaxValue(string name, int id, int loadCase)
        {
            return RSACore.RSAInstance.RSAExtremeResults.MaxValue(SetBarExtremeParameters(name, id, loadCase));
        }

        /// <summary>
        /// Returns (Value, Position), so a caller also learns where along the bar the maximum
        /// occurs.
        /// </summary>
        internal static Tuple<double, double> GetBarMaxValuePosition(string name, int id, int loadCase)
        {
            var barResultsMax = GetBarResultsMaxValue(name, id, loadCase);
            return new Tuple<double, double>(barResultsMax.Value, barResultsMax.Position);
        }

        /// <summary>
        /// Keeps only the magnitude. Each call runs a full extreme query, so calling this and
        /// GetBarMaxValuePosition with the same inputs queries the instance twice.
        /// </summary>
        internal static double GetBarMaxValue(string name, int id, int loadCase)
        {
            var barResultsMax = GetBarResultsMaxValue(name, id, loadCase);
            return barResultsMax.Value;
        }

        #endregion

        #region Max(NodesResults)

        /// <summary>
        /// Returns the largest value of the named node quantity across all the given nodes and
        /// cases. The name goes through the node table, so "FX" here selects a reaction, not a bar
        /// force.
        /// </summary>
        internal static RobotOM.RobotExtremeValue GetNodesResultsMaxValue(string name, List<int> ids,
            List<int> loadCases)
        {
            return RSACore.RSAInstance.RSAExtremeResults.MaxValue(SetNodesExtremeParameters(name, ids, loadCases));
        }

        /// <summary>
        /// MinValue counterpart of GetNodesResultsMaxValue, built from the same node parameter
        /// object.
        /// </summary>
        internal static RobotOM.RobotExtremeValue GetNodesResultsMinValue(string name, List<int> ids,
            List<int> loadCases)
        {
            return RSACore.RSAInstance.RSAExtremeResults.MinValue(SetNodesExtremeParameters(name, ids, loadCases));
        }

        /// <summary>
        /// Keeps only Value and discards which node and which case produced the extreme.
        /// </summary>
        internal static double GetNodesMaxValue(string name, List<int> ids, List<int> loadCases)
        {
            var nodesResultsMax = GetNodesResultsMaxValue(name, ids, loadCases);
            return nodesResultsMax.Value;
        }

        internal static double GetNodesMinValue(string name, List<int> ids, List<int> loadCases)
        {
            var nodesResultsMin = GetNodesResultsMinValue(name, ids, loadCases);
            return nodesResultsMin.Value;
        }

        #endregion

        #region Max(NodeResults)

        /// <summary>
        /// Queries one node under one case; both selection sets are built from a single id.
        /// </summary>
        internal static RobotOM.RobotExtremeValue GetNodeResultsMaxValue(string name, int id, int loadCase)
        {
            return RSACore.RSAInstance.RSAExtremeResults.MaxValue(SetNodeExtremeParameters(name, id, loadCase));
        }

        internal static RobotOM.RobotExtremeValue GetNodeResultsMinValue(string name, int id, int loadCase)
        {
            return RSACore.RSAInstance.RSAExtremeResults.MinValue(SetNodeExtremeParameters(name, id, loadCase));
        }

        internal static double GetNodeMaxValue(string name, int id, int loadCase)
        {
            var nodeResultsMax = GetNodeResultsMaxValue(name, id, loadCase);
            return nodeResultsMax.Value;
        }

        internal static double GetNodeMinValue(string name, int id, int loadCase)
        {
            var nodeResultsMin = GetNodeResultsMinValue(name, id, loadCase);
            return nodeResultsMin.Value;
        }

        #endregion

        #region Min(BarResults)

        /// <summary>
        /// Single-bar minimum, the MinValue counterpart of GetBarResultsMaxValue.
        /// </summary>
        internal static RobotOM.RobotExtremeValue GetBarResultsMinValue(string name, int id, int loadCase)
        {
            return RSACore.RSAInstance.RSAExtremeResults.MinValue(SetBarExtremeParameters(name, id, loadCase));
        }

        /// <summary>
        /// Returns the minimum's value and its position along the bar, in that order.
        /// </summary>
        internal static Tuple<double, double> GetBarMinValuePosition(string name, int id, int loadCase)
        {
            var barResultsMin = GetBarResultsMinValue(name, id, loadCase);
            return new Tuple<double, double>(barResultsMin.Value, barResultsMin.Position);
        }

        /// <summary>
        /// loadCase defaults to 1 here, while GetBarMaxValue requires it. A call that passes only
        /// name and id therefore queries case 1.
        /// </summary>
        internal static double GetBarMinValue(string name, int id, int loadCase = 1)
        {
            var barResultsMin = GetBarResultsMinValue(name, id, loadCase);
            return barResultsMin.Value;
        }

        #endregion

        #region Parameters for Extremes

        /// <summary>
        /// Creates a new parameter object for every query, so settings never carry over between
        /// calls. The bar and case selections come from RSASelectionUtils, and the value type comes
        /// from the bar name table.
        /// </summary>
        private static RobotOM.RobotExtremeParams SetBarExtremeParameters(string name, int id, int loadCase)
        {
            RobotOM.RobotExtremeParams extremeParameters = new RobotOM.RobotExtremeParamsClass();
            extremeParameters.BarDivision = 11;
            extremeParameters.Selection.Set(RobotOM.IRobotObjectType.I_OT_BAR, RSASelectionUtils.SetBarSelection(id));
            extremeParameters.Selection.Set(RobotOM.IRobotObjectType.I_OT_CASE, RSASelectionUtils.SetCaseSelection(loadCase));
            extremeParameters.ValueType = GetBarExtremeParametersValueType(name);
            return extremeParameters;
        }

        /// <summary>
        /// Multi-bar variant: RSASelectionUtils turns the id and case lists into selections. Null
        /// or empty lists are passed on unchecked unless the caller ran CheckResultsMultipleBars
        /// first.
        /// </summary>
        private static RobotOM.RobotExtremeParams SetBarsExtremeParameters(string name, List<int> ids,
            List<int> loadCases)
        {
            RobotOM.RobotExtremeParams extremeParameters = new RobotOM.RobotExtremeParamsClass();
            extremeParameters.BarDivision = 11;
            extremeParameters.Selection.Set(RobotOM.IRobotObjectType.I_OT_BAR, RSASelectionUtils.SetBarsSelection(ids));
            extremeParameters.Selection.Set(RobotOM.IRobotObjectType.I_OT_CASE, RSASelectionUtils.SetCasesSelection(loadCases));
            extremeParameters.ValueType = GetBarExtremeParametersValueType(name);
            return extremeParameters;
        }

        /// <summary>
        /// Node variant: it selects I_OT_NODE instead of I_OT_BAR and maps the name through the
        /// node table. BarDivision is still set to the same count as in the bar builders.
        /// </summary>
        private static RobotOM.RobotExtremeParams SetNodeExtremeParameters(string name, int id, int loadCase)
        {
            RobotOM.RobotExtremeParams extremeParameters = new RobotOM.RobotExtremeParamsClass();
            extremeParameters.BarDivision = 11;
            extremeParameters.Selection.Set(RobotOM.IRobotObjectType.I_OT_NODE, RSASelectionUtils.SetNodeSelection(id));
            extremeParameters.Selection.Set(RobotOM.IRobotObjectType.I_OT_CASE, RSASelectionUtils.SetCaseSelection(loadCase));
            extremeParameters.ValueType = GetNodeExtremeParametersValueType(name);
            return extremeParameters;
        }

        /// <summary>
        /// Multi-node variant that combines RSASelectionUtils.SetNodesSelection with
        /// SetCasesSelection.
        /// </summary>
        private static RobotOM.RobotExtremeParams SetNodesExtremeParameters(string name, List<int> ids,
            List<int> loadCases)
        {
            RobotOM.RobotExtremeParams extremeParameters = new RobotOM.RobotExtremeParamsClass();
            extremeParameters.BarDivision = 11;
            extremeParameters.Selection.Set(RobotOM.IRobotObjectType.I_OT_NODE, RSASelectionUtils.SetNodesSelection(ids));
            extremeParameters.Selection.Set(RobotOM.IRobotObjectType.I_OT_CASE, RSASelectionUtils.SetCasesSelection(loadCases));
            extremeParameters.ValueType = GetNodeExtremeParametersValueType(name);
            return extremeParameters;
        }

        #endregion

        #region Parameters for extreme results types

        /// <summary>
        /// Maps a result name to a bar extreme type. Matching is case-sensitive, and any unlisted
        /// name, including null or "fx", falls to the default instead of failing.
        /// </summary>
        private static RobotOM.IRobotExtremeValueType GetBarExtremeParametersValueType(string name)
        {
            switch (name)
            {
                case "FX":
                    return RobotOM.IRobotExtremeValueType.I_EVT_FORCE_BAR_FX;
                case "FY":
                    return RobotOM.IRobotExtremeValueType.I_EVT_FORCE_BAR_FY;
                case "FZ":
                    return RobotOM.IRobotExtremeValueType.I_EVT_FORCE_BAR_FZ;
                case "MX":
                    return RobotOM.IRobotExtremeValueType.I_EVT_FORCE_BAR_MX;
                case "MY":
                    return RobotOM.IRobotExtremeValueType.I_EVT_FORCE_BAR_MY;
                case "MZ":
                    return RobotOM.IRobotExtremeValueType.I_EVT_FORCE_BAR_MZ;

                //Displacement
                //Bar
                //	Displacements
                case "UX":
                    // Bar displacement names use the same strings as node displacements but map to
                    // the BAR variants of the value type.
                    return RobotOM.IRobotExtremeValueType.I_EVT_DISPLACEMENT_BAR_UX;
                case "UY":
                    return RobotOM.IRobotExtremeValueType.I_EVT_DISPLACEMENT_BAR_UY;
                case "UZ":
                    return RobotOM.IRobotExtremeValueType.I_EVT_DISPLACEMENT_BAR_UZ;

                case "RX":
                    return RobotOM.IRobotExtremeValueType.I_EVT_DISPLACEMENT_BAR_RX;
                case "RY":
                    return RobotOM.IRobotExtremeValueType.I_EVT_DISPLACEMENT_BAR_RY;
                case "RZ":
                    return RobotOM.IRobotExtremeValueType.I_EVT_DISPLACEMENT_BAR_RZ;
                //Stress
                //Bar
                //Stress
                case "FXSX":
                    // These stress names are the same ten accepted by IsValidStressResultsName and
                    // read by GetBarStressesResultsValueAt.
                    return RobotOM.IRobotExtremeValueType.I_EVT_STRESS_BAR_FX_SX;
                //Axial Normal Stress
                case "Smax":
                    return RobotOM.IRobotExtremeValueType.I_EVT_STRESS_BAR_SMAX;
                //Maximum
                case "SmaxMY":
                    return RobotOM.IRobotExtremeValueType.I_EVT_STRESS_BAR_SMAX_MY;
                //Maximum
                case "SmaxMZ":
                    return RobotOM.IRobotExtremeValueType.I_EVT_STRESS_BAR_SMAX_MZ;
                //Maximum
                case "Smin":
                    return RobotOM.IRobotExtremeValueType.I_EVT_STRESS_BAR_SMIN;
                //Minimum
                case "SminMY":
                    return RobotOM.IRobotExtremeValueType.I_EVT_STRESS_BAR_SMIN_MY;
                //Minimum
                case "SminMZ":
                    return RobotOM.IRobotExtremeValueType.I_EVT_STRESS_BAR_SMIN_MZ;
                //Minimum
                case "Torsion":
                    return RobotOM.IRobotExtremeValueType.I_EVT_STRESS_BAR_TORSION;
                //Tangential Stress - Torsion
                case "ShearY":
                    return RobotOM.IRobotExtremeValueType.I_EVT_STRESS_BAR_SHEAR_Y;
                //Tangential Stress - Shear MY
                case "ShearZ":
                    return RobotOM.IRobotExtremeValueType.I_EVT_STRESS_BAR_SHEAR_Z;
                    //Tangential Stress - Shear MZ
                default:
                    // Fallback for any unmatched name: a request for "Stress" or "fx" silently
                    // queries the FX force extreme.
                    return RobotOM.IRobotExtremeValueType.I_EVT_FORCE_BAR_FX;
            }
        }

        /// <summary>
        /// The node table covers only reactions (FX to MZ) and displacements (UX to RZ); no stress
        /// names are listed.
        /// </summary>
        private static RobotOM.IRobotExtremeValueType GetNodeExtremeParametersValueType(string name)
        {
            switch (name)
            {
                //Reactions
                //Node	
                //	Reactions
                case "FX":
                    // The FX to MZ names that mean internal forces for bars map to support
                    // reactions for nodes.
                    return RobotOM.IRobotExtremeValueType.I_EVT_REACTION_FX;
                case "FY":
                    return RobotOM.IRobotExtremeValueType.I_EVT_REACTION_FY;
                case "FZ":
                    return RobotOM.IRobotExtremeValueType.I_EVT_REACTION_FZ;
                case "MX":
                    return RobotOM.IRobotExtremeValueType.I_EVT_REACTION_MX;
                case "MY":
                    return RobotOM.IRobotExtremeValueType.I_EVT_REACTION_MY;
                case "MZ":
                    return RobotOM.IRobotExtremeValueType.I_EVT_REACTION_MZ;

                //Displacement
                //Node
                //	Displacements

                case "UX":
                    return RobotOM.IRobotExtremeValueType.I_EVT_DISPLACEMENT_NODE_UX;
                case "UY":
                    return RobotOM.IRobotExtremeValueType.I_EVT_DISPLACEMENT_NODE_UY;
                case "UZ":
                    return RobotOM.IRobotExtremeValueType.I_EVT_DISPLACEMENT_NODE_UZ;
                case "RX":
                    return RobotOM.IRobotExtremeValueType.I_EVT_DISPLACEMENT_NODE_RX;
                case "RY":
                    return RobotOM.IRobotExtremeValueType.I_EVT_DISPLACEMENT_NODE_RY;
                case "RZ":
                    return RobotOM.IRobotExtremeValueType.I_EVT_DISPLACEMENT_NODE_RZ;
            }
            // Reached for any name not matched above, so "Smax" or null on a node queries the RX
            // displacement extreme.
            return RobotOM.IRobotExtremeValueType.I_EVT_DISPLACEMENT_NODE_RX;
        }

        #endregion

        //Check if the results are available
        internal static bool AreResultsAvailable()
        {
            // Only the I_RRST_AVAILABLE status counts; every other status returns false.
            if (RSACore.RSAInstance.RSAResults.Status == RobotOM.IRobotResultStatusType.I_RRST_AVAILABLE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The force and stress readers pass (id, loadCase, position) in that order, with position
        /// giving a point along the bar.
        /// </summary>
        private static RobotOM.RobotBarForceData GetBarForceData(int id, int loadCase, double position)
        {
            return RSACore.RSAInstance.RSABarForces.Value(id, loadCase, position);
        }

        private static RobotOM.RobotBarStressData GetBarStressData(int id, int loadCase, double position)
        {
            return RSACore.RSAInstance.RSABarStresses.Value(id, loadCase, position);
        }

        private static RobotOM.RobotBarDeflectionData GetBarDeflectionData(int id, int loadCase, double position)
        {
            return RSACore.RSAInstance.RSABarDeflections.Value(id, loadCase, position);
        }

        private static RobotOM.RobotDisplacementData GetBarDisplacementData(int id, int loadCase, double position)
        {
            // The argument order differs here: position comes before loadCase, followed by a
            // constant 1. The as-cast gives null for an object of another type, and the caller's
            // field read then throws NullReferenceException.
            return RSACore.RSAInstance.RSABarDisplacements.Value(id, position, loadCase, 1) as RobotOM.RobotDisplacementData;
        }

        private static RobotOM.RobotDisplacementData GetNodeDisplacementData(int id, int loadCase)
        {
            // Cast with as, so a non-matching object yields null rather than an
            // InvalidCastException.
            return RSACore.RSAInstance.RSANodeDisplacements.Value(id, loadCase) as RobotOM.RobotDisplacementData;
        }
        private static RobotOM.RobotReactionData GetNodeReactionData(int id, int loadCase)
        {
            return RSACore.RSAInstance.RSANodeReactions.Value(id, loadCase);
        }

        /// <summary>
        /// Fetches the reaction record for the node and case first, then picks a component by name.
        /// An unknown name still costs one query and then returns Double.MinValue.
        /// </summary>
        internal static double GetNodeReactionsResultsValue(string name, int id, int loadCase)
        {
            // Double.MinValue is the value returned for any name outside the switch.
            var resultValue = Double.MinValue;

            var resultsReaction = GetNodeReactionData(id, loadCase);
            switch (name)
            {
                case "FX":
                    resultValue = resultsReaction.FX;
                    break;
                case "FY":
                    resultValue = resultsReaction.FY;
                    break;
                case "FZ":
                    resultValue = resultsReaction.FZ;
                    break;
                case "MX":
                    resultValue = resultsReaction.MX;
                    break;
                case "MY":
                    resultValue = resultsReaction.MY;
                    break;
                case "MZ":
                    resultValue = resultsReaction.MZ;
                    break;
                default:
                    return Double.MinValue;
            }
            return resultValue;
        }

        /// <summary>
        /// Same pattern for internal forces at a position along a bar: fetch the record, select FX,
        /// FY, FZ, MX, MY or MZ, otherwise return Double.MinValue.
        /// </summary>
        internal static double GetBarForcesResultsValueAt(string name, int id, int loadCase, double position)
        {
            var resultValue = Double.MinValue;

            var resultsForce = GetBarForceData(id, loadCase, position);
            switch (name)
            {
                case "FX":
                    resultValue = resultsForce.FX;
                    break;
                case "FY":
                    resultValue = resultsForce.FY;
                    break;
                case "FZ":
                    resultValue = resultsForce.FZ;
                    break;
                case "MX":
                    resultValue = resultsForce.MX;
                    break;
                case "MY":
                    resultValue = resultsForce.MY;
                    break;
                case "MZ":
                    resultValue = resultsForce.MZ;
                    break;
                default:
                    return Double.MinValue;
            }
            return resultValue;
        }

        /// <summary>
        /// Stress variant using the ten stress names. Matching is case-sensitive, so "smax" returns
        /// Double.MinValue after the record has already been fetched.
        /// </summary>
        internal static double GetBarStressesResultsValueAt(string name, int id, int loadCase, double position)
        {
            var resultValue = Double.MinValue;
            var resultsStress = GetBarStressData(id, loadCase, position);
            switch (name)
            {
                case "FXSX":
                    resultValue = resultsStress.FXSX;
                    break;
                //Axial Normal Stress
                case "Smax":
                    resultValue = resultsStress.Smax;
                    break;
                //Maximum
                case "SmaxMY":
                    resultValue = resultsStress.SmaxMY;
                    break;
                //Maximum
                case "SmaxMZ":
                    resultValue = resultsStress.SmaxMZ;
                    break;
                //Maximum
                case "Smin":
                    resultValue = resultsStress.Smin;
                    break;
                //Minimum
                case "SminMY":
                    resultValue = resultsStress.SminMY;
                    break;
                //Minimum
                case "SminMZ":
                    resultValue = resultsStress.SminMZ;
                    break;
                //Minimum
                case "Torsion":
                    resultValue = resultsStress.Torsion;
                    break;
                //Tangential Stress - Torsion
                case "ShearY":
                    resultValue = resultsStress.ShearY;
                    break;
                //Tangential Stress - Shear MY
                case "ShearZ":
                    resultValue = resultsStress.ShearZ;
                    break;
                //Tangential Stress - Shear MZ
                default:
                    return Double.MinValue;
            }
            return resultValue;
        }

        /// <summary>
        /// Displacement variant whose record comes from GetBarDisplacementData, where the as-cast
        /// can produce null.
        /// </summary>
        internal static double GetBarDisplacementsResultsValueAt(string name, int id, int loadCase, double position)
        {
            var resultValue = Double.MinValue;
            var resultsDisplacement = GetBarDisplacementData(id, loadCase, position);
            switch (name)
            {
                case "UX":
                    resultValue = resultsDisplacement.UX;
                    break;
                case "UY":
                    resultValue = resultsDisplacement.UY;
                    break;
                case "UZ":
                    resultValue = resultsDisplacement.UZ;
                    break;
                case "RX":
                    resultValue = resultsDisplacement.RX;
                    break;
                case "RY":
                    resultValue = resultsDisplacement.RY;
                    break;
                case "RZ":
                    resultValue = resultsDisplacement.RZ;
                    break;
                default:
                    return Double.MinValue;
            }
            return resultValue;
        }

        internal static bool IsValidForceResultsName(string name)
        {
            // The list is rebuilt on every call and compared with ==, which is an ordinal,
            // case-sensitive match. A null name matches no entry and yields false.
            var listForceResultsNames = new List<string> {"FX", "FY", "FZ", "MX", "MY", "MZ"};

            if (listForceResultsNames.FindIndex(x => x == name) != -1)
            {
                return true;
            }
            return false;
        }

        internal static bool IsValidStressResultsName(string name)
        {
            // The ten stress names, the same set handled by GetBarStressesResultsValueAt and the
            // bar extreme table.
            var listStressResultsNames = new List<string>
            {
                "FXSX",
                "Smax",
                "SmaxMY",
                "SmaxMZ",
                "Smin",
                "SminMY",
                "SminMZ",
                "Torsion",
                "ShearY",
                "ShearZ"
            };

            if (listStressResultsNames.FindIndex(x => x == name) != -1)
            {
                return true;
            }
            return false;
        }

        internal static bool IsValidDisplacementResultsName(string name)
        {
            // The six displacement names, shared by bar and node displacement queries.
            var listDisplacementResultsNames = new List<string> {"UX", "UY", "UZ", "RX", "RY", "RZ"};

            if (listDisplacementResultsNames.FindIndex(x => x == name) != -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Dispatches on resultsType, which must be exactly "Force", "Stress" or "Displacement".
        /// Any other value, including null, leaves isValid false. For example, "MY" with "Force"
        /// gives true, but with "Displacement" it gives false.
        /// </summary>
        private static bool IsValidResultsName(string name, string resultsType)
        {
            var isValid = false;
            switch (resultsType)
            {
                case "Force":
                    isValid = IsValidForceResultsName(name);
                    break;
                case "Stress":
                    isValid = IsValidStressResultsName(name);
                    break;
                case "Displacement":
                    isValid = IsValidDisplacementResultsName(name);
                    break;
            }
            return isValid;
        }

        //check if RSA is Running
        internal static void CheckResultsSingleBar(string name, int id, string resultsType, int loadCase)
        {
            // Checks run in a fixed order, and the first failure throws a plain Exception. The
            // order is: running instance, name, bar presence, case existence, calculation status,
            // then the name against resultsType.
            if (!RSACore.RSAInstance.EnsureRSA())
            {
                throw new Exception("Error");
            }
            //Verify the parameters
            if (string.IsNullOrEmpty(name))
            {
                throw new Exception("Invalid argument");
            }
            //Verify if the bar is present in the model
            if (RSACore.RSAInstance.SyncRSADataModel.FindSyncBarIndexById(id) == -1)
            {
                // An index of -1 from the synchronized data model means the id is not known there.
                throw new Exception("Bar not present in project");
            }
            if (!RSACasesUtils.IsLoadCaseExist(loadCase))
            {
                throw new Exception("load case not present in RSA");
            }
            // Availability is checked after the model checks. An uncalculated project with a
            // missing bar therefore reports the missing bar first.
            if (!AreResultsAvailable())
            {
                throw new Exception("Project not calculated");
            }
            // The name is checked against its category last, and resultsType decides which list
            // applies. For example, "Torsion" passes only with "Stress".
            if (!IsValidResultsName(name, resultsType))
            {
                throw new Exception("Incorrect results type for this node");
            }
        }

        /// <summary>
        /// Same sequence as CheckResultsSingleBar, but the id is looked up among synchronized
        /// nodes. resultsType still chooses among the Force, Stress and Displacement lists.
        /// </summary>
        internal static void CheckResultsSingleNode(string name, int id, string resultsType, int loadCase)
        {
            // Every check method starts by requiring EnsureRSA to return true; otherwise it throws
            // before any argument is inspected.
            if (!RSACore.RSAInstance.EnsureRSA())
            {
                throw new Exception("Error");
            }
            //Verify the parameters
            if (string.IsNullOrEmpty(name))
            {
                throw new Exception("Invalid argument");
            }
            //Verify if the node is present in the model
            if (RSACore.RSAInstance.SyncRSADataModel.FindSyncNodeIndexById(id) == -1)
            {
                throw new Exception("Node not present in project");
            }
            if (!RSACasesUtils.IsLoadCaseExist(loadCase))
            {
                throw new Exception("load case not present in RSA");
            }
            if (!AreResultsAvailable())
            {
                throw new Exception("Project not calculated");
            }
            if (!IsValidResultsName(name, resultsType))
            {
                throw new Exception("Incorrect results type for this node");
            }
        }

        /// <summary>
        /// Null checks come before Count checks, so a null list gets its own message instead of a
        /// NullReferenceException.
        /// </summary>
        internal static void CheckResultsMultipleBars(string name, List<int> ids, string resultsType,
            List<int> loadCases)
        {
            if (!RSACore.RSAInstance.EnsureRSA())
            {
                throw new Exception("Error");
            }
            //Verify the parameters
            if (string.IsNullOrEmpty(name))
            {
                throw new Exception("Invalid argument");
            }
            if (ids == null)
            {
                throw new Exception("the list of bars is null");
            }
            if (loadCases == null)
            {
                throw new Exception("the list of load case is null");
            }
            if (ids.Count == 0)
            {
                throw new Exception("the list of bars is empty");
            }
            if (loadCases.Count == 0)
            {
                throw new Exception("the list of load case is empty");
            }
            // Each id is looked up in turn. The first missing one throws, and duplicate ids are
            // not rejected.
            for (var i = 0; i < ids.Count; i++)
            {
                //Verify if the bar is present in the model
                if (RSACore.RSAInstance.SyncRSADataModel.FindSyncBarIndexById(ids[i]) == -1)
                {
                    throw new Exception("Bar not present in project");
                }
            }
            // Each case is checked on its own. For example, cases [1, 2, 9] with no case 9 pass
            // the first two and throw on the third.
            for (var i = 0; i < loadCases.Count; i++)
            {
                //Verify if the load case is present in the model
                if (!RSACasesUtils.IsLoadCaseExist(loadCases[i]))
                {
                    throw new Exception("load case not present in RSA");
                }
            }
            if (!AreResultsAvailable())
            {
                throw new Exception("Project not calculated");
            }
            if (!IsValidResultsName(name, resultsType))
            {
                throw new Exception("Incorrect results type for this node");
            }
        }

        /// <summary>
        /// Node counterpart of CheckResultsMultipleBars, with the same order of checks and node
        /// lookups in place of bar lookups.
        /// </summary>
        internal static void CheckResultsMultipleNodes(string name, List<int> ids, string resultsType,
            List<int> loadCases)
        {
            if (!RSACore.RSAInstance.EnsureRSA())
            {
                throw new Exception("Error");
            }
            //Verify the parameters
            if (string.IsNullOrEmpty(name))
            {
                throw new Exception("Invalid argument");
            }
            if (ids == null)
            {
                throw new Exception("the list of nodes is null");
            }
            if (loadCases == null)
            {
                throw new Exception("the list of load case is null");
            }
            if (ids.Count == 0)
            {
                throw new Exception("the list of nodes is empty");
            }
            if (loadCases.Count == 0)
            {
                throw new Exception("the list of load case is empty");
            }
            // The first id missing from the synchronized node list stops the check with an
            // exception.
            for (var i = 0; i < ids.Count; i++)
            {
                //Verify if the node is present in the model
                if (RSACore.RSAInstance.SyncRSADataModel.FindSyncNodeIndexById(ids[i]) == -1)
                {
                    throw new Exception("Node not present in project");
                }
            }
            for (var i = 0; i < loadCases.Count; i++)
            {
                //Verify if the load case is present in the model
                if (!RSACasesUtils.IsLoadCaseExist(loadCases[i]))
                {
                    throw new Exception("load case not present in RSA");
                }
            }
            // Calculation status is tested only after every node and case has been found.
            if (!AreResultsAvailable())
            {
                throw new Exception("Project not calculated");
            }
            if (!IsValidResultsName(name, resultsType))
            {
                throw new Exception("Incorrect results type for this node");
            }
        }
    }
}
