/*
 * Checks the RSA calculation and result nodes against hand-worked answers for the cantilever
 * described on the class. The constructor builds the model. Each test then runs RSACore.Calculate
 * or CalculateAndSort on those elements and reads forces, displacements, stresses or reactions
 * back for the dead or live case, by position along the bar (0 at root, 1 at tip). xUnit runs the
 * constructor again for each test. Each expected value is written as the hand formula, so the
 * mechanics can be read beside the call it checks.
 */
using System;
using System.Collections.Generic;
using DynamoSimulation.RSA.AnalyticalModel;
using DynamoSimulation.RSA.AnalyticalModel.Loads;
using DynamoSimulation.RSA.RSAResults;
using Xunit;

namespace DynamoSimulation.RSA.Tests
{
    /// <summary>
    /// A 4 m IPE 300 STEEL cantilever along X, "Fixed" at its root: case 1 (Dead) has 10 kN down at the tip,
    /// case 2 (Live) 2 kN/m up along the bar. Answers worked out by hand.
    /// </summary>
    public class AnalysisTests : Graph
    {
        /// <summary>
        /// EIy is the E of the "STEEL" label times the Iy of "IPE 300" (210e9 × 8.356e-5 ≈ 1.755e7
        /// N·m²), and Wy is that section's modulus; the expected values hold only while the
        /// document's labels carry these numbers.
        /// </summary>
        private const double L = 4, P = 10000, Q = 2000, EIy = 210e9 * 8.356e-5, Wy = 5.571e-4;
        private readonly AnalyticalNode root, tip;
        private readonly AnalyticalBar bar;
        private readonly LoadCase dead, live;

        public AnalysisTests()
        {
            root = At("root", () => AnalyticalNode.ByCoordinates(0, 0, 0));
            tip = At("tip", () => AnalyticalNode.ByCoordinates(L, 0, 0));
            // "Fixed" holds all six DOF, so the root can take the moment reaction checked later.
            root.SetSupportByName("Fixed");
            bar = At("bar", () => AnalyticalBar.ByAnalyticalNodes(root, tip));
            bar.SetSectionByName("IPE 300").SetMaterialByName("STEEL");
            dead = At("dead", () => LoadCase.ByNatureAndType("Dead", "Simple", "G"));
            // In the dead case, P acts at the tip along -Z, i.e. downward.
            At("point", () => PointLoad.ByNodes(new List<AnalyticalNode> { tip }, dead, 0, 0, -P));
            live = At("live", () => LoadCase.ByNatureAndType("Live", "Simple", "Q"));
            // In the live case, Q acts along +Z (upward), so live results have the opposite sign
            // to dead ones.
            At("uniform", () => UniformLoad.ByBars(new List<AnalyticalBar> { bar }, live, 0, 0, Q));
        }

        private List<object> Elements
        {
            get { return new List<object> { root, tip, bar, dead, live }; }
        }

        /// <summary>
        /// The tolerance is 1e-9 of the expected value plus 1e-6, so an expected 0 still passes
        /// with rounding noise. For example, P·L = 40000 allows 4.1e-5.
        /// </summary>
        private static void Near(double expected, object actual)
        {
            Assert.Equal(expected, (double)actual, Math.Abs(expected) * 1e-9 + 1e-6);
        }

        [Fact]
        public void CalculateRunsAndReturnsTheElements()
        {
            // The same elements come back in the same order, and results can be read straight
            // after.
            Assert.Equal(Elements, RSACore.Calculate(Elements));
            Near(P * L, RSAResults.BarForces.GetValueAt("MY", bar, dead.Id, 0));
        }

        [Fact]
        public void CalculateAndSortSortsTheElements()
        {
            var sorted = RSACore.CalculateAndSort(Elements);
            Assert.Equal(new object[] { bar }, sorted["analyticalBars"]);
            Assert.Equal(new object[] { root, tip }, sorted["analyticalNodes"]);
            Assert.Equal(new object[] { dead, live }, sorted["loadCases"]);
            // The 10 kN downward tip load is held by an upward root reaction of +P.
            Near(P, RSAResults.NodeReactions.GetValue("FZ", root, dead.Id));
        }

        [Fact]
        public void CalculateRefusesABarWithoutSectionOrMaterialAndNoElements()
        {
            var other = At("other", () => AnalyticalNode.ByCoordinates(0, 0, 3));
            var bare = At("bare", () => AnalyticalBar.ByAnalyticalNodes(root, other));
            // Compared as exact text, including the double space and the trailing space.
            var message = "material or section assigned to bar  or no support defined ";
            Assert.Equal(message, Assert.Throws<Exception>(() => RSACore.Calculate(new List<object> { bar, bare })).Message);
            // With a section but still no material, the bar is refused with the same message.
            bare.SetSectionByName("HEA 200");
            Assert.Equal(message, Assert.Throws<Exception>(() => RSACore.CalculateAndSort(new List<object> { bare })).Message);
            Assert.Equal("No elements passed to this node", Assert.Throws<Exception>(() => RSACore.Calculate(new List<object>())).Message);
            Assert.Throws<ArgumentNullException>(() => RSACore.CalculateAndSort(null));
        }

        [Fact]
        public void BarForcesAreReadFromTheCalculation()
        {
            RSACore.Calculate(Elements);
            // At the root (position 0), a tip-loaded cantilever has MY = P·L = 40000 N·m. At 0.5
            // this halves to 20000, and the shear FZ is -P all along.
            Near(P * L, RSAResults.BarForces.GetValueAt("MY", bar, dead.Id, 0));
            var half = RSAResults.BarForces.GetValuesAt(bar, dead.Id, 0.5);
            Near(-P, half["FZ"]);
            Near(P * L / 2, half["MY"]);
            Near(0, half["FX"]);
            Near(P * L, RSAResults.BarForces.GetMaxValue("MY", bar, dead.Id));
            // The live case's upward load gives its most negative moment at the root: -Q·L²/2 =
            // -16000 N·m.
            Near(-Q * L * L / 2, RSAResults.BarForces.GetMinValue("MY", bar, live.Id));

            var extremes = RSAResults.BarForces.GetExtremeValuesAndPositions("MY", bar, dead.Id);
            Near(P * L, extremes["Max Value"]);
            Near(0, extremes["Max Position"]);
            // The dead moment falls to 0 at the free tip.
            Near(0, extremes["Min Value"]);

            var byLists = RSAResults.BarForces.GetExtremeValuesAndPositionsByLists("MY", new List<object> { bar, root }, new List<int> { dead.Id, live.Id });
            Near(P * L, byLists["Max Value"]);
            Assert.Equal(bar.Id, byLists["Max Bar Id"]);
            Assert.Equal(dead.Id, byLists["Max Case Id"]);
            Near(-Q * L * L / 2, byLists["Min Value"]);
            Near(0, byLists["Min Position"]);
            Assert.Equal(live.Id, byLists["Min Case Id"]);
        }

        [Fact]
        public void BarDisplacementsAreReadFromTheCalculation()
        {
            RSACore.Calculate(Elements);
            // Tip deflection under P is -P·L³/(3·EIy) ≈ -0.0122 m, at position 1.
            Near(-P * L * L * L / (3 * EIy), RSAResults.BarDisplacements.GetValueAt("UZ", bar, dead.Id, 1));
            var half = RSAResults.BarDisplacements.GetValuesAt(bar, dead.Id, 0.5);
            // At 0.5 (x = 2 m), UZ = -P·x²(3L - x)/(6·EIy) ≈ -0.0038 m and RY = P(L·x - x²/2)/EIy
            // ≈ 0.0034 rad.
            Near(-P * 2 * 2 * (3 * L - 2) / (6 * EIy), half["UZ"]);
            Near(P * (L * 2 - 2 * 2 / 2.0) / EIy, half["RY"]);
            Near(0, half["UX"]);
            Near(-P * L * L * L / (3 * EIy), RSAResults.BarDisplacements.GetMinValue("UZ", bar, dead.Id));
            // The upward uniform load lifts the tip by Q·L⁴/(8·EIy) ≈ 0.0036 m, the live maximum.
            Near(Q * L * L * L * L / (8 * EIy), RSAResults.BarDisplacements.GetMaxValue("UZ", bar, live.Id));

            var extremes = RSAResults.BarDisplacements.GetExtremeValuesAndPositions("UZ", bar, dead.Id);
            Near(1, extremes["Min Position"]);
            var byLists = RSAResults.BarDisplacements.GetExtremeValuesAndPositionsByLists("UZ", new List<object> { bar }, new List<int> { dead.Id, live.Id });
            // Across both cases, the highest UZ comes from live (upward) and the lowest from dead,
            // at the tip.
            Assert.Equal(live.Id, byLists["Max Case Id"]);
            Assert.Equal(dead.Id, byLists["Min Case Id"]);
            Near(1, byLists["Min Position"]);
        }

        [Fact]
        public void BarStressesAreReadFromTheCalculation()
        {
            RSACore.Calculate(Elements);
            // Bending stress at the root is P·L/Wy ≈ 71.8 MPa. Shear stress is -P/A with the IPE
            // 300 area, ≈ -1.86 MPa at mid-span.
            Near(P * L / Wy, RSAResults.BarStresses.GetValueAt("SmaxMY", bar, dead.Id, 0));
            Near(-P / 5.381e-3, RSAResults.BarStresses.GetValueAt("ShearZ", bar, dead.Id, 0.5));
            Near(P * L / Wy, RSAResults.BarStresses.GetMaxValue("Smax", bar, dead.Id));
            // Smin is the compressed fibre, -P·L/Wy at the root.
            Near(-P * L / Wy, RSAResults.BarStresses.GetMinValue("Smin", bar, dead.Id));

            var extremes = RSAResults.BarStresses.GetExtremeValuesAndPositions("SminMY", bar, dead.Id);
            Near(-P * L / Wy, extremes["Min Value"]);
            Near(0, extremes["Min Position"]);
            var byLists = RSAResults.BarStresses.GetExtremeValuesAndPositionsByLists("SmaxMY", new List<object> { bar }, new List<int> { dead.Id, live.Id });
            Near(P * L / Wy, byLists["Max Value"]);
            Assert.Equal(dead.Id, byLists["Max Case Id"]);
        }

        [Fact]
        public void NodeReactionsAreReadFromTheCalculation()
        {
            RSACore.Calculate(Elements);
            // The root reacts with FZ = +P and MY = -P·L = -40000 N·m. The tip has no support, so
            // its reaction is 0.
            Near(P, RSAResults.NodeReactions.GetValue("FZ", root, dead.Id));
            var values = RSAResults.NodeReactions.GetValues(root, dead.Id);
            Near(-P * L, values["MY"]);
            Near(0, values["FX"]);
            Near(0, RSAResults.NodeReactions.GetValue("FZ", tip, dead.Id));
            var nodes = new List<object> { root, tip, bar };
            var cases = new List<int> { dead.Id, live.Id };
            // Over root, tip and bar in both cases, the max FZ is P (dead). The min is -Q·L =
            // -8000 N (live), since the upward load pulls the root down.
            Near(P, RSAResults.NodeReactions.GetMaxValue("FZ", nodes, cases));
            Near(-Q * L, RSAResults.NodeReactions.GetMinValue("FZ", nodes, cases));
        }

        [Fact]
        public void ResultsAreRefusedBeforeCalculationAndForWrongInput()
        {
            // These calls come before this test runs a calculation. The position argument is left
            // out.
            Assert.Equal("Project not calculated", Assert.Throws<Exception>(() => RSAResults.BarForces.GetValueAt("MY", bar, dead.Id)).Message);
            Assert.Equal("Project not calculated", Assert.Throws<Exception>(() => RSAResults.NodeReactions.GetValues(root, dead.Id)).Message);
            RSACore.Calculate(Elements);

            var wrongKind = "Incorrect results type for this node";
            // A result name of another kind is refused: a displacement name for forces, a force
            // name for stresses, and so on.
            Assert.Equal(wrongKind, Assert.Throws<Exception>(() => RSAResults.BarForces.GetValueAt("UZ", bar, dead.Id)).Message);
            Assert.Equal(wrongKind, Assert.Throws<Exception>(() => RSAResults.BarStresses.GetMaxValue("MY", bar, dead.Id)).Message);
            Assert.Equal(wrongKind, Assert.Throws<Exception>(() => RSAResults.BarDisplacements.GetExtremeValuesAndPositionsByLists("FX", new List<object> { bar }, null)).Message);
            Assert.Equal(wrongKind, Assert.Throws<Exception>(() => RSAResults.NodeReactions.GetMaxValue("UX", new List<object> { root }, new List<int> { dead.Id })).Message);

            var position = "Position should be defined between 0 and 1";
            // Positions outside 0..1 are refused, whether above or below.
            Assert.Equal(position, Assert.Throws<Exception>(() => RSAResults.BarDisplacements.GetValueAt("UZ", bar, dead.Id, 1.5)).Message);
            Assert.Equal(position, Assert.Throws<Exception>(() => RSAResults.BarForces.GetValuesAt(bar, dead.Id, -0.1)).Message);

            var noCase = "load case not present in RSA";
            // Case 9 was never created.
            Assert.Equal(noCase, Assert.Throws<Exception>(() => RSAResults.BarStresses.GetValueAt("Smax", bar, 9)).Message);
            Assert.Equal(noCase, Assert.Throws<Exception>(() => RSAResults.NodeReactions.GetMinValue("FZ", new List<object> { root }, new List<int> { dead.Id, 9 })).Message);

            Assert.Equal("the list of bars is empty", Assert.Throws<Exception>(() => RSAResults.BarForces.GetExtremeValuesAndPositionsByLists("FX", new List<object> { root }, null)).Message);
            var unknown = At("unknown", () => AnalyticalNode.ByCoordinates(7, 7, 7));
            // Setting the Id to 99 gives a node that the project does not hold.
            unknown.Id = 99;
            Assert.Equal("Node not present in project", Assert.Throws<Exception>(() => RSAResults.NodeReactions.GetValue("FZ", unknown, dead.Id)).Message);
        }
    }
}
