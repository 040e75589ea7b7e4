/*
 * Reads bar displacement results through static calls to RSAResultsUtils. Every public method
 * first passes the bar id, load case and the kind "Displacement" to a results check, and only then
 * asks for the value, so the check always comes before the read. Single-bar methods take one bar
 * and one case, while the list method gathers bar ids from mixed elements and searches several
 * cases at once. Methods that return dictionaries feed Dynamo MultiReturn outputs, whose names
 * must match the dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DynamoSimulation.RSA.AnalyticalModel;
using Autodesk.DesignScript.Runtime;


namespace DynamoSimulation.RSA.RSAResults
{
    /// <summary>
    /// Holds only static methods; the private constructor stops instances being created.
    /// </summary>
    public class BarDisplacements
    {
       # region Constructors
        private BarDisplacements(){ }
        # endregion

        # region Methods 
        /// <summary>
        /// Returns the largest value of the named result for one bar and case; the case defaults to
        /// 1. A null bar fails on bar.Id inside the try, and that exception is rethrown unchanged.
        /// </summary>
        public static double GetMaxValue(string name, AnalyticalBar bar, int loadCase = 1)
        {
            try
             { 
                RSAResultsUtils.CheckResultsSingleBar(name, bar.Id, "Displacement", loadCase);
                return RSAResultsUtils.GetBarMaxValue(name, bar.Id, loadCase);
             }
            catch 
             { 
                throw; 
             }
        }
        /// <summary>
        /// Same flow as GetMaxValue, but reads the smallest value.
        /// </summary>
        public static double GetMinValue(string name, AnalyticalBar bar, int loadCase = 1)
        {
            try
            {
                RSAResultsUtils.CheckResultsSingleBar(name, bar.Id, "Displacement", loadCase);
                return RSAResultsUtils.GetBarMinValue(name, bar.Id, loadCase);
            }
            catch 
            { 
                throw; 
            }

        }
        /// <summary>
        /// These eight names must match the dictionary keys one for one, so adding an output means
        /// editing both lists.
        /// </summary>
        [MultiReturn(new[] { "Max Value", "Max Position", "Max Bar Id", "Max Case Id", "Min Value", "Min Position", "Min Bar Id", "Min Case Id" })]
        public static Dictionary<string, object> GetExtremeValuesAndPositionsByLists(string name, List<object> elements, List<int> loadCases)
        {
            // A null case list falls back to case 1 alone; an empty list is passed on as it is.
            if (loadCases == null)
                loadCases = new List<int> { 1 };

            List<int> ids = new List<int>();
            // OfType drops nulls and non-bar items, so [bar 3, a node, null, bar 7] yields ids [3,
            // 7], and duplicates stay. This runs outside the try, so a null elements list throws
            // here.
            var bars = elements.OfType<AnalyticalBar>();
            foreach ( var bar in  bars)
                ids.Add(bar.Id);
            try
            {
                RSAResultsUtils.CheckResultsMultipleBars(name, ids, "Displacement", loadCases);

                // Each tuple is read as value, position, bar id and case id, which lets the result
                // name the bar and case behind each extreme.
                var max = RSAResultsUtils.GetBarMaxValuePositionCase(name, ids, loadCases);
                var min = RSAResultsUtils.GetBarMinValuePositionCase(name, ids, loadCases);

                return new Dictionary<string, object> {
                    {"Max Value", max.Item1},
                    {"Max Position", max.Item2},
                    {"Max Bar Id", max.Item3},
                    {"Max Case Id", max.Item4},
                    {"Min Value", min.Item1},
                    {"Min Position", min.Item2},
                    {"Min Bar Id", min.Item3},
                    {"Min Case Id", min.Item4}
                };
            }
            catch 
            { 
                throw;
            }
        }
        [MultiReturn(new[] { "Max Value", "Max Position", "Min Value", "Min Position" })]
        public static Dictionary<string, object> GetExtremeValuesAndPositions(string name, AnalyticalBar bar, int loadCase = 1)
        {
            try
            {
                RSAResultsUtils.CheckResultsSingleBar(name, bar.Id, "Displacement", loadCase);

                var max = RSAResultsUtils.GetBarMaxValuePosition(name, bar.Id, loadCase);
                var min = RSAResultsUtils.GetBarMinValuePosition(name, bar.Id, loadCase);

                return new Dictionary<string, object> { 
                    {"Max Value", max.Item1}, 
                    {"Max Position", max.Item2}, 
                    {"Min Value", min.Item1}, 
                    {"Min Position", min.Item2} 
                };
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Position must lie in [0, 1], both ends included, and defaults to 0.5.
        /// </summary>
        public static double GetValueAt (string name, AnalyticalBar bar, int loadCase = 1, double position = 0.5 )
        {
            try
            {
                RSAResultsUtils.CheckResultsSingleBar(name, bar.Id, "Displacement", loadCase);

                // This test runs after the results check, so a position of 1.2 is rejected only if
                // that check passes.
                if (position < 0 || position > 1)
                    throw new Exception("Position should be defined between 0 and 1");

                return RSAResultsUtils.GetBarDisplacementsResultsValueAt(name, bar.Id, loadCase, position);
            }
            catch 
            { 
                throw; 
            }
        }
        [MultiReturn(new[] { "UX", "UY", "UZ", "RX", "RY", "RZ" })]
        public static Dictionary<string, object> GetValuesAt(AnalyticalBar bar, int loadCase = 1, double position = 0.5)
        {
            try
            {
                // The check runs once, with UX as the name; the six reads below make no further
                // check.
                RSAResultsUtils.CheckResultsSingleBar("UX", bar.Id, "Displacement", loadCase);

                if (position < 0 || position > 1)
                    throw new Exception("Position should be defined between 0 and 1");

                return new Dictionary<string,object>{
                    {"UX", RSAResultsUtils.GetBarDisplacementsResultsValueAt("UX", bar.Id, loadCase, position)},
                    {"UY", RSAResultsUtils.GetBarDisplacementsResultsValueAt("UY", bar.Id, loadCase, position)},
                    {"UZ", RSAResultsUtils.GetBarDisplacementsResultsValueAt("UZ", bar.Id, loadCase, position)},
                    {"RX", RSAResultsUtils.GetBarDisplacementsResultsValueAt("RX", bar.Id, loadCase, position)},
                    {"RY", RSAResultsUtils.GetBarDisplacementsResultsValueAt("RY", bar.Id, loadCase, position)},
                    {"RZ", RSAResultsUtils.GetBarDisplacementsResultsValueAt("RZ", bar.Id, loadCase, position)}
                };
            }
            catch 
            { 
                throw; 
            }
        }
        # endregion
    }
}
