using System;
using System.Collections.Generic;
using Autodesk.DesignScript.Geometry;
using DynamoServices;
using DynamoSimulation.RSA.AnalyticalModel;
using DynamoSimulation.RSA.AnalyticalModel.Loads;
using RobotOM;
using Xunit;

namespace DynamoSimulation.RSA.Tests
{
    public class ModelTests : Graph
    {
        private static List<T> List<T>(params T[] items)
        {
            return new List<T>(items);
        }

        /// <summary>
        /// The as cast yields null for a missing record, which the tests check with Assert.Null.
        /// </summary>
        private static RobotLoadRecord Record(int loadCase, int index)
        {
            return ((IRobotSimpleCase)Structure.Cases.Get(loadCase)).Records.Get(index) as RobotLoadRecord;
        }

        private static double[] Values(IRobotLoadRecord record)
        {
            var values = new double[6];
            // Six values, indices 0 to 5; ByNodes with 1, 2, 3, 4, 5, 6 reads back in that order,
            // and index 2 holds FZ.
            for (short i = 0; i < 6; i++) values[i] = record.GetValue(i);
            return values;
        }

        [Fact]
        public void EvaluationCheckStaysInForce()
        {
            // With no instance, node creation must throw the evaluation message and make nothing.
            RSACore.RSAInstance = null;
            var e = Assert.Throws<Exception>(() => AnalyticalNode.ByCoordinates(0, 0, 0));
            Assert.Equal("Evaluation period expired, please check for a new version", e.Message);
        }

        [Fact]
        public void ByCoordinatesMakesOrFindsTheRSANode()
        {
            var node = At("a", () => AnalyticalNode.ByCoordinates(1, 2, 3));
            var rsa = Structure.Nodes.Get(node.Id);
            Assert.Equal(new[] { 1.0, 2, 3 }, new[] { rsa.X, rsa.Y, rsa.Z });

            // 1.00001 is close enough to 1 that a new call site returns the existing node, and no
            // second node is made.
            var same = At("b", () => AnalyticalNode.ByCoordinates(1.00001, 2, 3));
            Assert.Equal(node.Id, same.Id);
            Assert.Equal(1, Structure.Nodes.GetAll().Count);
        }

        [Fact]
        public void ByPointMakesTheNodeAndRefusesNull()
        {
            var node = At("a", () => AnalyticalNode.ByPoint(Point.ByCoordinates(4, 5, 6)));
            Assert.Equal(6, Structure.Nodes.Get(node.Id).Z);
            Assert.Throws<ArgumentNullException>(() => At("b", () => AnalyticalNode.ByPoint(null)));
        }

        [Fact]
        public void SetSupportByNameSetsRemovesAndRefuses()
        {
            var a = At("a", () => AnalyticalNode.ByCoordinates(0, 0, 0));
            var b = At("b", () => AnalyticalNode.ByCoordinates(1, 0, 0));
            a.SetSupportByName("Fixed");
            Assert.Equal(1, Structure.Nodes.Get(a.Id).HasLabel(IRobotLabelType.I_LT_SUPPORT));
            a.SetSupportByName("None");
            Assert.Equal(0, Structure.Nodes.Get(a.Id).HasLabel(IRobotLabelType.I_LT_SUPPORT));

            AnalyticalNode.SetSupportByName(List(a, b), "Pinned");
            Assert.Equal(1, Structure.Nodes.Get(a.Id).HasLabel(IRobotLabelType.I_LT_SUPPORT));
            Assert.Equal(1, Structure.Nodes.Get(b.Id).HasLabel(IRobotLabelType.I_LT_SUPPORT));
            AnalyticalNode.SetSupportByName(List(a, b), "None");
            Assert.Equal(0, Structure.Nodes.Get(a.Id).HasLabel(IRobotLabelType.I_LT_SUPPORT));
            Assert.Equal(0, Structure.Nodes.Get(b.Id).HasLabel(IRobotLabelType.I_LT_SUPPORT));

            // An empty name is refused as an argument; an unknown name reaches RSA and the message
            // names it, single or list form.
            Assert.Equal("Incorrect support name", Assert.Throws<ArgumentException>(() => a.SetSupportByName("")).Message);
            Assert.Contains("the support named Roller exists", Assert.Throws<Exception>(() => a.SetSupportByName("Roller")).Message);
            Assert.Contains("support named Roller", Assert.Throws<Exception>(() => AnalyticalNode.SetSupportByName(List(a), "Roller")).Message);
        }

        [Fact]
        public void ByAnalyticalNodesMakesOrFindsTheBarEitherWay()
        {
            var a = At("a", () => AnalyticalNode.ByCoordinates(0, 0, 0));
            var b = At("b", () => AnalyticalNode.ByCoordinates(4, 0, 0));
            var bar = At("bar", () => AnalyticalBar.ByAnalyticalNodes(a, b));
            var rsa = Structure.Bars.Get(bar.Id);
            Assert.Equal(new[] { a.Id, b.Id }, new[] { rsa.StartNode, rsa.EndNode });

            // Swapped nodes at a new call site still find the same bar, so bars match in either
            // direction.
            var reversed = At("reversed", () => AnalyticalBar.ByAnalyticalNodes(b, a));
            Assert.Equal(bar.Id, reversed.Id);
            Assert.Equal(1, Structure.Bars.GetAll().Count);
            Assert.Throws<ArgumentNullException>(() => At("null", () => AnalyticalBar.ByAnalyticalNodes(a, null)));
        }

        [Fact]
        public void ByPointsAndByLineMakeNodesWhereNeeded()
        {
            var node = At("a", () => AnalyticalNode.ByCoordinates(0, 0, 0));
            // The start point lies on node a, so ByPoints reuses it and only makes the end node.
            var bar = At("points", () => AnalyticalBar.ByPoints(Point.ByCoordinates(0, 0, 0), Point.ByCoordinates(0, 0, 3)));
            Assert.Equal(node.Id, bar.StartNode.Id);
            Assert.Equal(3, Structure.Nodes.Get(Structure.Bars.Get(bar.Id).EndNode).Z);

            // This line runs opposite to the bar and finds it; both nodes already exist, so the
            // counts stay at 2 nodes and 1 bar.
            var line = At("line", () => AnalyticalBar.ByLine(Line.ByStartPointEndPoint(Point.ByCoordinates(0, 0, 3), Point.ByCoordinates(0, 0, 0))));
            Assert.Equal(bar.Id, line.Id);
            Assert.Equal(2, Structure.Nodes.GetAll().Count);
            Assert.Equal(1, Structure.Bars.GetAll().Count);
            Assert.Throws<ArgumentNullException>(() => At("null", () => AnalyticalBar.ByLine(null)));
        }

        [Fact]
        public void BarLabelsAreSetByNameSingleAndListAndUnknownOnesRefused()
        {
            var a = At("a", () => AnalyticalNode.ByCoordinates(0, 0, 0));
            var b = At("b", () => AnalyticalNode.ByCoordinates(4, 0, 0));
            var c = At("c", () => AnalyticalNode.ByCoordinates(8, 0, 0));
            var one = At("one", () => AnalyticalBar.ByAnalyticalNodes(a, b));
            var two = At("two", () => AnalyticalBar.ByAnalyticalNodes(b, c));
            // Each row: a label type value cast to IRobotLabelType, a name RSA knows, the
            // single-bar setter, and the setter over both bars.
            var setters = new List<Tuple<int, string, Func<string, AnalyticalBar>, Func<string, List<AnalyticalBar>>>>
            {
                Tuple.Create<int, string, Func<string, AnalyticalBar>, Func<string, List<AnalyticalBar>>>(3, "IPE 300", one.SetSectionByName, n => AnalyticalBar.SetSectionByName(List(one, two), n)),
                Tuple.Create<int, string, Func<string, AnalyticalBar>, Func<string, List<AnalyticalBar>>>(8, "STEEL", one.SetMaterialByName, n => AnalyticalBar.SetMaterialByName(List(one, two), n)),
                Tuple.Create<int, string, Func<string, AnalyticalBar>, Func<string, List<AnalyticalBar>>>(4, "Pinned-Pinned", one.SetReleaseByName, n => AnalyticalBar.SetReleaseByName(List(one, two), n)),
                Tuple.Create<int, string, Func<string, AnalyticalBar>, Func<string, List<AnalyticalBar>>>(16, "Beam", one.SetMemberByName, n => AnalyticalBar.SetMemberByName(List(one, two), n)),
                Tuple.Create<int, string, Func<string, AnalyticalBar>, Func<string, List<AnalyticalBar>>>(5, "Offset 1", one.SetOffsetByName, n => AnalyticalBar.SetOffsetByName(List(one, two), n)),
                Tuple.Create<int, string, Func<string, AnalyticalBar>, Func<string, List<AnalyticalBar>>>(6, "Cable 1", one.SetCableByName, n => AnalyticalBar.SetCableByName(List(one, two), n)),
            };
            foreach (var s in setters)
            {
                var type = (IRobotLabelType)s.Item1;
                // The single setter returns the same bar and labels only it; bar two gets the
                // label only from the list setter.
                Assert.Same(one, s.Item3(s.Item2));
                Assert.Equal(1, Structure.Bars.Get(one.Id).HasLabel(type));
                Assert.Equal(0, Structure.Bars.Get(two.Id).HasLabel(type));
                s.Item4(s.Item2);
                Assert.Equal(1, Structure.Bars.Get(two.Id).HasLabel(type));

                // Empty names throw ArgumentException; unknown names throw an Exception whose
                // message names them, in both forms.
                Assert.Throws<ArgumentException>(() => s.Item3(""));
                Assert.Throws<ArgumentException>(() => s.Item4(""));
                Assert.Contains(" named Unknown ", Assert.Throws<Exception>(() => s.Item3("Unknown")).Message);
                Assert.Contains(" named Unknown ", Assert.Throws<Exception>(() => s.Item4("Unknown")).Message);
            }
        }

        [Fact]
        public void ByNatureAndTypeMakesACaseOfEachNatureAndRefusesWrongInput()
        {
            var natures = new Dictionary<string, IRobotCaseNature>
            {
                { "Dead", IRobotCaseNature.I_CN_PERMANENT }, { "Live", IRobotCaseNature.I_CN_EXPLOATATION },
                { "Wind", IRobotCaseNature.I_CN_WIND }, { "Snow", IRobotCaseNature.I_CN_SNOW }
            };
            // Each nature makes a new case, so four cases in all.
            foreach (var nature in natures)
            {
                var loadCase = At(nature.Key, () => LoadCase.ByNatureAndType(nature.Key, "Simple", nature.Key + " case"));
                var rsa = Structure.Cases.Get(loadCase.Id);
                Assert.Equal(nature.Value, rsa.Nature);
                Assert.Equal(nature.Key + " case", rsa.Name);
            }
            Assert.Equal(4, Structure.Cases.GetAll().Count);

            // Combination goes only with ULS; the nature / type checks below refuse the other
            // pairings.
            var combination = At("ULS", () => LoadCase.ByNatureAndType("ULS", "Combination", "C"));
            Assert.Equal(IRobotCaseType.I_CT_COMBINATION, Structure.Cases.Get(combination.Id).Type);
            Assert.Equal("C", Structure.Cases.Get(combination.Id).Name);
            // Same call site in the next run renames the existing combination rather than adding a
            // case; its nature reads as accidental.
            NextRun();
            At("ULS", () => LoadCase.ByNatureAndType("ULS", "Combination", "C renamed"));
            Assert.Equal("C renamed", Structure.Cases.Get(combination.Id).Name);
            Assert.Equal(IRobotCaseNature.I_CN_ACCIDENTAL, Structure.Cases.Get(combination.Id).Nature);

            // Each empty argument has its own message, checked apart from the wrong-value and
            // relation checks.
            Assert.Equal("Case nature is not set", Assert.Throws<ArgumentException>(() => LoadCase.ByNatureAndType("", "Simple", "x")).Message);
            Assert.Equal("Case type is not set", Assert.Throws<ArgumentException>(() => LoadCase.ByNatureAndType("Dead", "", "x")).Message);
            Assert.Equal("Case name is not set", Assert.Throws<ArgumentException>(() => LoadCase.ByNatureAndType("Dead", "Simple", "")).Message);
            Assert.Equal("Wrong case type", Assert.Throws<ArgumentException>(() => LoadCase.ByNatureAndType("Dead", "Mixed", "x")).Message);
            Assert.Equal("Wrong case nature", Assert.Throws<ArgumentException>(() => LoadCase.ByNatureAndType("Seismic", "Simple", "x")).Message);
            Assert.Equal("Wrong case nature / type relation", Assert.Throws<ArgumentException>(() => LoadCase.ByNatureAndType("ULS", "Simple", "x")).Message);
            Assert.Equal("Wrong case nature / type relation", Assert.Throws<ArgumentException>(() => LoadCase.ByNatureAndType("Dead", "Combination", "x")).Message);
        }

        [Fact]
        public void ModelSelfWeightAddsOrChangesTheDeadRecordOfADeadCase()
        {
            var dead = At("dead", () => LoadCase.ByNatureAndType("Dead", "Simple", "G"));
            Assert.Same(dead, dead.ModelSelfWeight(1.5));
            // The second call changes the coefficient of the same dead record, so the count stays
            // 1 and the direction stays Z = -1.
            dead.ModelSelfWeight(2);
            var records = ((IRobotSimpleCase)Structure.Cases.Get(dead.Id)).Records;
            Assert.Equal(1, records.Count);
            Assert.Equal(IRobotLoadRecordType.I_LRT_DEAD, records.Get(1).Type);
            Assert.Equal(-1, records.Get(1).GetValue((short)IRobotDeadRecordValues.I_DRV_Z));
            Assert.Equal(2, records.Get(1).GetValue((short)IRobotDeadRecordValues.I_DRV_COEFF));

            var node = At("node", () => AnalyticalNode.ByCoordinates(0, 0, 0));
            var loaded = At("loaded", () => LoadCase.ByNatureAndType("Dead", "Simple", "G2"));
            At("load", () => PointLoad.ByNodes(List(node), loaded, 0, 0, -5));
            // The point load keeps record 1 and the self weight is added as record 2.
            loaded.ModelSelfWeight(3);
            Assert.Equal(new[] { 0.0, 0, -5, 0, 0, 0 }, Values(Record(loaded.Id, 1)));
            Assert.Equal(IRobotLoadRecordType.I_LRT_DEAD, Record(loaded.Id, 2).Type);
            Assert.Equal(3, Record(loaded.Id, 2).GetValue((short)IRobotDeadRecordValues.I_DRV_COEFF));

            var live = At("live", () => LoadCase.ByNatureAndType("Live", "Simple", "Q"));
            // Only a dead case takes self weight; a live case throws and gets no record.
            Assert.Throws<ArgumentNullException>(() => live.ModelSelfWeight(1));
            Assert.Equal(0, ((IRobotSimpleCase)Structure.Cases.Get(live.Id)).Records.Count);
        }

        [Fact]
        public void ByNodesMakesANodeForceRecord()
        {
            var a = At("a", () => AnalyticalNode.ByCoordinates(0, 0, 0));
            var b = At("b", () => AnalyticalNode.ByCoordinates(1, 0, 0));
            var loadCase = At("case", () => LoadCase.ByNatureAndType("Live", "Simple", "Q"));
            // Node a appears twice but the record lists each node once, as "a b".
            var load = At("load", () => PointLoad.ByNodes(List(a, b, a), loadCase, 1, 2, 3, 4, 5, 6));
            // A load's Id is its record number within its case.
            var record = Record(loadCase.Id, load.Id);
            Assert.Equal(IRobotLoadRecordType.I_LRT_NODE_FORCE, record.Type);
            Assert.Equal(a.Id + " " + b.Id, record.Objects.ToText());
            Assert.Equal(new[] { 1.0, 2, 3, 4, 5, 6 }, Values(record));

            // The same call site again in this run, with FX and FY swapped: another load.
            var swapped = At("load", () => PointLoad.ByNodes(List(a, b), loadCase, 2, 1, 3, 4, 5, 6));
            Assert.NotEqual(load.Id, swapped.Id);
            Assert.Equal(new[] { 2.0, 1, 3, 4, 5, 6 }, Values(Record(loadCase.Id, swapped.Id)));
            Assert.Throws<ArgumentNullException>(() => PointLoad.ByNodes(List(a), null));
        }

        [Fact]
        public void ByBarsMakesABarUniformRecord()
        {
            var bar = At("bar", () => AnalyticalBar.ByPoints(Point.ByCoordinates(0, 0, 0), Point.ByCoordinates(4, 0, 0)));
            var loadCase = At("case", () => LoadCase.ByNatureAndType("Snow", "Simple", "S"));
            var load = At("load", () => UniformLoad.ByBars(List(bar), loadCase, 0, 0, -2000));
            var record = Record(loadCase.Id, load.Id);
            Assert.Equal(IRobotLoadRecordType.I_LRT_BAR_UNIFORM, record.Type);
            Assert.Equal(bar.Id.ToString(), record.Objects.ToText());
            Assert.Equal(new[] { 0.0, 0, -2000, 0, 0, 0 }, Values(record));

            // The same call site again in this run, with FX and FZ swapped: another load.
            var swapped = At("load", () => UniformLoad.ByBars(List(bar), loadCase, -2000, 0, 0));
            Assert.NotEqual(load.Id, swapped.Id);
            Assert.Equal(new[] { -2000.0, 0, 0, 0, 0, 0 }, Values(Record(loadCase.Id, swapped.Id)));
            // A null bar list is refused before any record is made.
            Assert.Throws<ArgumentNullException>(() => UniformLoad.ByBars(null, loadCase));
        }

        [Fact]
        public void ARunAgainChangesTheSameRSAObjectsInPlace()
        {
            var a = At("a", () => AnalyticalNode.ByCoordinates(0, 0, 0));
            var b = At("b", () => AnalyticalNode.ByCoordinates(4, 0, 0));
            var bar = At("bar", () => AnalyticalBar.ByAnalyticalNodes(a, b));
            var c = At("c", () => AnalyticalNode.ByCoordinates(4, 0, 3));
            var other = At("other", () => AnalyticalBar.ByAnalyticalNodes(b, c));
            var loadCase = At("case", () => LoadCase.ByNatureAndType("Dead", "Simple", "G"));
            var point = At("point", () => PointLoad.ByNodes(List(a, b), loadCase, 0, 0, -10));
            var uniform = At("uniform", () => UniformLoad.ByBars(List(bar, other), loadCase, 0, 0, -1));

            // Second run at the same call sites: a moves to y = 1, the bar now ends at c, and each
            // load keeps fewer objects and new values.
            NextRun();
            var a2 = At("a", () => AnalyticalNode.ByCoordinates(0, 1, 0));
            var b2 = At("b", () => AnalyticalNode.ByCoordinates(4, 0, 0));
            At("c", () => AnalyticalNode.ByCoordinates(4, 0, 3));
            var bar2 = At("bar", () => AnalyticalBar.ByAnalyticalNodes(a2, c));
            var loadCase2 = At("case", () => LoadCase.ByNatureAndType("Dead", "Simple", "G renamed"));
            var point2 = At("point", () => PointLoad.ByNodes(List(b2), loadCase2, 0, 0, -20));
            var uniform2 = At("uniform", () => UniformLoad.ByBars(List(bar2), loadCase2, 0, 0, -2));
            EndRun();

            Assert.Equal(a.Id, a2.Id);
            Assert.Equal(1, Structure.Nodes.Get(a.Id).Y);
            // Moving a made no new node, so there are still 3.
            Assert.Equal(3, Structure.Nodes.GetAll().Count);
            Assert.Equal(bar.Id, bar2.Id);
            Assert.Equal(c.Id, Structure.Bars.Get(bar.Id).EndNode);
            Assert.Equal(2, Structure.Bars.GetAll().Count);
            Assert.Equal(loadCase.Id, loadCase2.Id);
            Assert.Equal("G renamed", Structure.Cases.Get(loadCase.Id).Name);
            Assert.Equal(1, Structure.Cases.GetAll().Count);
            Assert.Equal(point.Id, point2.Id);
            Assert.Equal(-20, Record(loadCase.Id, point.Id).GetValue(2));
            Assert.Equal(b.Id.ToString(), Record(loadCase.Id, point.Id).Objects.ToText());
            Assert.Equal(uniform.Id, uniform2.Id);
            Assert.Equal(-2, Record(loadCase.Id, uniform.Id).GetValue(2));
            Assert.Equal(bar.Id.ToString(), Record(loadCase.Id, uniform.Id).Objects.ToText());
            // Loads were edited in place, not added, so the case still has two records.
            Assert.Equal(2, ((IRobotSimpleCase)Structure.Cases.Get(loadCase.Id)).Records.Count);
        }

        [Fact]
        public void LoadsOfTwoCasesAtTheSameRecordNumbersAreEachFoundByTheirOwnNode()
        {
            // Makes RSA look open for the steps below.
            StartRobot();
            PointLoad snowPoint = null;
            Func<bool, LoadCase[]> run = withSnowPoint =>
            {
                var node = At("node", () => AnalyticalNode.ByCoordinates(4, 0, 0));
                var bar = At("bar", () => AnalyticalBar.ByPoints(Point.ByCoordinates(0, 0, 0), Point.ByCoordinates(4, 0, 0)));
                var dead = At("G", () => LoadCase.ByNatureAndType("Dead", "Simple", "G"));
                var snow = At("S", () => LoadCase.ByNatureAndType("Snow", "Simple", "S"));
                At("pointG", () => PointLoad.ByNodes(List(node), dead, 0, 0, -1));
                At("uniformG", () => UniformLoad.ByBars(List(bar), dead, 0, 0, -2));
                if (withSnowPoint) snowPoint = At("pointS", () => PointLoad.ByNodes(List(node), snow, 0, 0, -3));
                At("uniformS", () => UniformLoad.ByBars(List(bar), snow, 0, 0, -4));
                return new[] { dead, snow };
            };
            // Both cases hold a record 1 and a record 2, so a number alone does not tell the loads
            // apart; each is found in its own case.
            run(true);
            NextRun();
            var cases = run(true);
            Assert.Equal(new[] { -1.0, -2 }, new[] { Record(cases[0].Id, 1).GetValue(2), Record(cases[0].Id, 2).GetValue(2) });
            Assert.Equal(new[] { -3.0, -4 }, new[] { Record(cases[1].Id, 1).GetValue(2), Record(cases[1].Id, 2).GetValue(2) });
            Assert.Equal(2, ((IRobotSimpleCase)Structure.Cases.Get(cases[1].Id)).Records.Count);

            // The snow point load has left the graph; the dead one of the same number has run again.
            NextRun();
            // pointS is not called in this run; disposing it removes snow record 1, and uniformS
            // moves down to record 1.
            run(false);
            snowPoint.Dispose();
            Assert.Equal(-4, Record(cases[1].Id, 1).GetValue(2));
            Assert.Null(Record(cases[1].Id, 2));
            // The dead case, run again in full, keeps both of its records.
            Assert.Equal(2, ((IRobotSimpleCase)Structure.Cases.Get(cases[0].Id)).Records.Count);
        }

        [Fact]
        public void ALoadStillChangesInPlaceAfterAnEarlierCaseIsRemoved()
        {
            StartRobot();
            var node = At("node", () => AnalyticalNode.ByCoordinates(0, 0, 0));
            var first = At("first", () => LoadCase.ByNatureAndType("Dead", "Simple", "G"));
            var second = At("second", () => LoadCase.ByNatureAndType("Live", "Simple", "Q"));
            var load = At("load", () => PointLoad.ByNodes(List(node), second, 0, 0, -1));
            EndRun();
            // A case made before the load's case is removed between runs; the next two runs must
            // still edit the record at load.Id.
            first.Dispose();
            foreach (var fz in new[] { -2.0, -3.0 })
            {
                // Only Pre is raised here, since EndRun already raised Post.
                ExecutionEvents.RaiseGraphPreExecution();
                At("load", () => PointLoad.ByNodes(List(node), second, 0, 0, fz));
                EndRun();
                Assert.Equal(fz, Record(second.Id, load.Id).GetValue(2));
            }
        }

        [Fact]
        public void DisposedObjectsLeaveRSAAndLaterLoadsAreRenumbered()
        {
            StartRobot();
            var a = At("a", () => AnalyticalNode.ByCoordinates(0, 0, 0));
            var b = At("b", () => AnalyticalNode.ByCoordinates(4, 0, 0));
            var lone = At("lone", () => AnalyticalNode.ByCoordinates(9, 9, 9));
            var bar = At("bar", () => AnalyticalBar.ByAnalyticalNodes(a, b));
            var pointCase = At("pointCase", () => LoadCase.ByNatureAndType("Live", "Simple", "Q"));
            var firstPoint = At("p1", () => PointLoad.ByNodes(List(a), pointCase, 0, 0, -1));
            var secondPoint = At("p2", () => PointLoad.ByNodes(List(b), pointCase, 0, 0, -2));
            var uniformAfterPoints = At("u0", () => UniformLoad.ByBars(List(bar), pointCase, 0, 0, -5));
            var barCase = At("barCase", () => LoadCase.ByNatureAndType("Snow", "Simple", "S"));
            var firstUniform = At("u1", () => UniformLoad.ByBars(List(bar), barCase, 0, 0, -3));
            var secondUniform = At("u2", () => UniformLoad.ByBars(List(bar), barCase, 0, 0, -4));
            var pointAfterUniforms = At("p3", () => PointLoad.ByNodes(List(a), barCase, 0, 0, -6));
            EndRun();

            firstPoint.Dispose();
            // With record 1 gone, later records of the case move down by one, from 2 and 3 to 1
            // and 2, and their Ids follow.
            Assert.Equal(new[] { 1, 2 }, new[] { secondPoint.Id, uniformAfterPoints.Id });
            Assert.Equal(-2, Record(pointCase.Id, 1).GetValue(2));
            Assert.Null(Record(pointCase.Id, 3));
            uniformAfterPoints.Dispose();
            Assert.Null(Record(pointCase.Id, 2));

            firstUniform.Dispose();
            // The same renumbering holds when a point load follows uniform loads.
            Assert.Equal(new[] { 1, 2 }, new[] { secondUniform.Id, pointAfterUniforms.Id });
            Assert.Equal(-4, Record(barCase.Id, 1).GetValue(2));
            Assert.Null(Record(barCase.Id, 3));
            pointAfterUniforms.Dispose();
            Assert.Null(Record(barCase.Id, 2));

            // Disposing a case deletes it and leaves the other case alone.
            pointCase.Dispose();
            Assert.Equal(0, Structure.Cases.Exist(pointCase.Id));
            Assert.Equal(1, Structure.Cases.Exist(barCase.Id));

            // With its loads gone, disposing the bar also removes nodes a and b, which nothing
            // else uses.
            bar.Dispose();
            Assert.Equal(0, Structure.Bars.Exist(bar.Id));
            Assert.Equal(0, Structure.Nodes.Exist(a.Id));
            Assert.Equal(0, Structure.Nodes.Exist(b.Id));

            // A node in no bar is removed by its own dispose.
            lone.Dispose();
            Assert.Equal(0, Structure.Nodes.Exist(lone.Id));
        }

        [Fact]
        public void AtTheEndOfARunUnusedNodesNotRegisteredAgainAreDeleted()
        {
            StartRobot();
            var dropped = At("dropped", () => AnalyticalNode.ByCoordinates(1, 0, 0));
            var kept = At("kept", () => AnalyticalNode.ByCoordinates(0, 0, 0));
            var used = At("used", () => AnalyticalNode.ByCoordinates(2, 0, 0));
            var bar = At("bar", () => AnalyticalBar.ByAnalyticalNodes(kept, used));
            var loadCase = At("case", () => LoadCase.ByNatureAndType("Live", "Simple", "Q"));
            // bar 1 carries a uniform load; node 1 is the dropped one
            At("uniform", () => UniformLoad.ByBars(List(bar), loadCase, 0, 0, -1));
            At("point", () => PointLoad.ByNodes(List(kept), loadCase, 0, 0, -1));

            // This run calls only kept and point; dropped, used, bar and uniform are not called
            // again.
            NextRun();
            At("kept", () => AnalyticalNode.ByCoordinates(0, 0, 0));
            At("point", () => PointLoad.ByNodes(List(kept), loadCase, 0, 0, -2));
            EndRun();

            // dropped and bar share number 1, so the end-of-run deletion must pick the node, not
            // whatever carries that number.
            Assert.Equal(bar.Id, dropped.Id);

            Assert.Equal(1, Structure.Nodes.Exist(kept.Id));
            Assert.Equal(0, Structure.Nodes.Exist(dropped.Id));
            // used stays because the bar still ends on it.
            Assert.Equal(1, Structure.Nodes.Exist(used.Id));
        }

        [Fact]
        public void DisposingTheLastTracedObjectResetsRSACore()
        {
            StartRobot();
            var node = At("a", () => AnalyticalNode.ByCoordinates(0, 0, 0));
            EndRun();
            node.Dispose();
            // Disposing the last traced object drops the application and empties the traced
            // objects.
            Assert.Null(RSACore.RSAInstance.RSAApplication);
            Assert.Empty(ObjectTracedManager.ObjectsDictionary);

            // RSA stays open and the graph runs again: the old core's handlers are gone.
            ExecutionEvents.RaiseGraphPreExecution();
            EndRun();
            // A new run does not bring the application back.
            Assert.Null(RSACore.RSAInstance.RSAApplication);
        }

        [Fact]
        public void RSALoadsUtilsDeletesLoadRecordsOfTheirCase()
        {
            var node = At("node", () => AnalyticalNode.ByCoordinates(0, 0, 0));
            var first = At("first", () => LoadCase.ByNatureAndType("Dead", "Simple", "G"));
            var second = At("second", () => LoadCase.ByNatureAndType("Live", "Simple", "Q"));
            // Each value gets its own call site, so four records are added to the second case, in
            // order -1, -2, -3, -4.
            foreach (var fz in new[] { -1.0, -2, -3, -4 })
                At("load" + fz, () => PointLoad.ByNodes(List(node), second, 0, 0, fz));

            // first.Id, 1 for the first case, is used here as a record number of the second case:
            // the -1 load goes and -2 becomes record 1.
            Assert.True(RSALoadsUtils.Delete(first.Id, second.Id));
            Assert.Equal(-2, Record(second.Id, 1).GetValue(2));
            // From -2, -3, -4, deleting records 1 and 3 removes -2 and -4 and leaves -3 as record
            // 1.
            Assert.True(RSALoadsUtils.Delete(List(1, 3), second.Id));
            Assert.Equal(-3, Record(second.Id, 1).GetValue(2));
            Assert.Null(Record(second.Id, 2));
            // Deleting records leaves both cases in place.
            Assert.Equal(1, Structure.Cases.Exist(first.Id));
            Assert.Equal(1, Structure.Cases.Exist(second.Id));
        }
    }
}
