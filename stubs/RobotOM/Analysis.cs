// Stand-in for RobotOM, the COM API of Autodesk Robot Structural Analysis (RSA): the calculation and the
// results. Written from DynamoSimulation.RSA's call sites, not from RSA.
//
// CalcEngine.Calculate runs a linear static analysis of the 3D frame for every simple case:
// - each node used by a bar has 6 DOF (UX UY UZ RX RY RZ, global); its support label holds some of them;
// - each bar is an Euler-Bernoulli 3D frame element from its material (E, G) and section (A, Iy, Iz, J);
//   releases, offsets, cables and member types are kept on the bars but not analysed;
// - loads: node force records (FX FY FZ MX MY MZ, global), bar uniform records (force per metre along
//   global X Y Z; values 3..5 not used) and dead records (unit weight x A x COEFF along their X Y Z);
// - the system is solved by Gaussian elimination; a mechanism, or a bar without section or material or
//   whose node is missing, leaves the results not available.
// Local axes of a bar: x runs from the start node to the end node; for a bar that is not vertical,
// y = normalize(Z x x) (horizontal) and z = x x y (upwards); for a vertical bar, y = global Y, z = x x y.
// Bar forces at a relative position s (local): the forces that the part of the bar beyond s exerts on the
// part before it, so FX > 0 is tension; MY > 0 and MZ > 0 are moments about +y and +z on that face
// (a cantilever along X, loaded downwards at its tip, has MY = +P L at its root).
// Bar displacements are global: linear axial and torsion, cubic (Hermite) bending, plus the span-load term.
// Reactions are global, K u - F at the supported DOF and 0 elsewhere.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RobotOM
{
    public enum IRobotResultStatusType { I_RRST_NOT_AVAILABLE, I_RRST_AVAILABLE }

    /// <summary>Extreme value types, in the order of the result arrays below.</summary>
    public enum IRobotExtremeValueType
    {
        /// <summary>
        /// Robot's enum has many more extreme value types than these. Find in
        /// RobotExtremeResultServer picks the result array and the index from these integer
        /// positions: 0–5 are bar forces, 6–11 bar displacements, 12–21 bar stresses, 22–27
        /// reactions and 28–33 node displacements. So the members must stay in this order.
        /// </summary>
        I_EVT_FORCE_BAR_FX, I_EVT_FORCE_BAR_FY, I_EVT_FORCE_BAR_FZ, I_EVT_FORCE_BAR_MX, I_EVT_FORCE_BAR_MY, I_EVT_FORCE_BAR_MZ,
        I_EVT_DISPLACEMENT_BAR_UX, I_EVT_DISPLACEMENT_BAR_UY, I_EVT_DISPLACEMENT_BAR_UZ,
        I_EVT_DISPLACEMENT_BAR_RX, I_EVT_DISPLACEMENT_BAR_RY, I_EVT_DISPLACEMENT_BAR_RZ,
        I_EVT_STRESS_BAR_FX_SX, I_EVT_STRESS_BAR_SMAX, I_EVT_STRESS_BAR_SMAX_MY, I_EVT_STRESS_BAR_SMAX_MZ,
        I_EVT_STRESS_BAR_SMIN, I_EVT_STRESS_BAR_SMIN_MY, I_EVT_STRESS_BAR_SMIN_MZ,
        I_EVT_STRESS_BAR_TORSION, I_EVT_STRESS_BAR_SHEAR_Y, I_EVT_STRESS_BAR_SHEAR_Z,
        I_EVT_REACTION_FX, I_EVT_REACTION_FY, I_EVT_REACTION_FZ, I_EVT_REACTION_MX, I_EVT_REACTION_MY, I_EVT_REACTION_MZ,
        I_EVT_DISPLACEMENT_NODE_UX, I_EVT_DISPLACEMENT_NODE_UY, I_EVT_DISPLACEMENT_NODE_UZ,
        I_EVT_DISPLACEMENT_NODE_RX, I_EVT_DISPLACEMENT_NODE_RY, I_EVT_DISPLACEMENT_NODE_RZ
    }

    public class RobotAnalysisParams
    {
        /// <summary>
        /// Calculate never reads AutoBarMerging or IgnoreWarnings, so setting them changes nothing
        /// in this stub. In Robot they are settings of the calculation that Calculate runs.
        /// </summary>
        public bool AutoBarMerging { get; set; }
        public bool IgnoreWarnings { get; set; }
    }

    public class RobotCalcEngine
    {
        private readonly RobotStructure structure;

        public RobotAnalysisParams AnalysisParams { get; private set; }

        internal RobotCalcEngine(RobotStructure structure)
        {
            this.structure = structure;
            AnalysisParams = new RobotAnalysisParams();
        }

        public void Calculate()
        {
            structure.Results.Cases = Solve();
        }

        /// <summary>The results of each simple case, or null where the model can't be solved.</summary>
        private Dictionary<int, CaseResult> Solve()
        {
            var nodeIndex = new Dictionary<int, int>();
            var bars = new List<BarResult>();
            foreach (var bar in structure.Bars.Items.Values)
            {
                var start = structure.Nodes.Find(bar.StartNode);
                var end = structure.Nodes.Find(bar.EndNode);
                var section = bar.GetLabel(IRobotLabelType.I_LT_BAR_SECTION);
                var material = bar.GetLabel(IRobotLabelType.I_LT_MATERIAL);
                if (start == null || end == null || section == null || material == null)
                    return null;
                var element = BarResult.Create(start, end, (SectionData)section.Data, (MaterialData)material.Data);
                if (element == null)
                    return null;
                foreach (var node in new[] { start.Number, end.Number })
                    if (!nodeIndex.ContainsKey(node)) nodeIndex.Add(node, nodeIndex.Count);
                element.Nodes = new[] { nodeIndex[start.Number], nodeIndex[end.Number] };
                element.Number = bar.Number;
                bars.Add(element);
            }
            var cases = structure.Cases.Items.Values.OfType<RobotSimpleCase>().ToList();
            int n = 6 * nodeIndex.Count;
            if (n == 0 || cases.Count == 0)
                return null;

            var k = new double[n, n];
            foreach (var bar in bars)
                bar.AddStiffness(k);
            var loads = new double[n, cases.Count];
            var spanLoads = new List<Dictionary<int, double[]>>();
            for (int c = 0; c < cases.Count; c++)
                spanLoads.Add(AddLoads(cases[c], nodeIndex, bars, loads, c));

            var held = new bool[n];
            foreach (var pair in nodeIndex)
            {
                var support = structure.Nodes.Find(pair.Key).GetLabel(IRobotLabelType.I_LT_SUPPORT);
                for (int d = 0; d < 6 && support != null; d++)
                    held[6 * pair.Value + d] = ((SupportData)support.Data).Held[d];
            }
            var u = SolveFree(k, loads, held);
            if (u == null)
                return null;

            var results = new Dictionary<int, CaseResult>();
            for (int c = 0; c < cases.Count; c++)
            {
                var result = new CaseResult();
                foreach (var bar in bars)
                {
                    double[] q;
                    result.Bars[bar.Number] = bar.WithResults(u, c, spanLoads[c].TryGetValue(bar.Number, out q) ? q : new double[3]);
                }
                foreach (var pair in nodeIndex)
                {
                    var displacement = new double[6];
                    var reaction = new double[6];
                    for (int d = 0; d < 6; d++)
                    {
                        int i = 6 * pair.Value + d;
                        displacement[d] = u[i, c];
                        if (!held[i]) continue;
                        reaction[d] = -loads[i, c];
                        for (int j = 0; j < n; j++) reaction[d] += k[i, j] * u[j, c];
                    }
                    result.NodeDisplacements[pair.Key] = displacement;
                    result.NodeReactions[pair.Key] = reaction;
                }
                results[cases[c].Number] = result;
            }
            return results;
        }

        /// <summary>Puts the case's node loads and the equivalent nodal loads of its span loads into column c.</summary>
        private Dictionary<int, double[]> AddLoads(RobotSimpleCase loadCase, Dictionary<int, int> nodeIndex, List<BarResult> bars, double[,] loads, int c)
        {
            var spanLoads = new Dictionary<int, double[]>();
            var records = (RobotLoadRecordMngr)loadCase.Records;
            for (int r = 1; r <= records.Count; r++)
            {
                var record = records.Get(r);
                var value = new double[6];
                for (short i = 0; i < 6; i++) value[i] = record.GetValue(i);
                if (record.Type == IRobotLoadRecordType.I_LRT_NODE_FORCE)
                {
                    for (int o = 1; o <= record.Objects.Count; o++)
                    {
                        int index;
                        if (!nodeIndex.TryGetValue(record.Objects.Get(o), out index)) continue;
                        for (int d = 0; d < 6; d++) loads[6 * index + d, c] += value[d];
                    }
                    continue;
                }
                foreach (var bar in bars)
                {
                    double[] q;
                    if (record.Type == IRobotLoadRecordType.I_LRT_BAR_UNIFORM && record.Objects.Contains(bar.Number))
                        q = new[] { value[0], value[1], value[2] };
                    else if (record.Type == IRobotLoadRecordType.I_LRT_DEAD)
                    {
                        double w = bar.Material.UnitWeight * bar.Section.A * value[(int)IRobotDeadRecordValues.I_DRV_COEFF];
                        q = new[] { w * value[0], w * value[1], w * value[2] };
                    }
                    else continue;
                    var local = bar.ToLocal(q);
                    double[] sum;
                    if (!spanLoads.TryGetValue(bar.Number, out sum)) spanLoads[bar.Number] = sum = new double[3];
                    for (int d = 0; d < 3; d++) sum[d] += local[d];
                    bar.AddEquivalentLoads(local, loads, c);
                }
            }
            return spanLoads;
        }

        /// <summary>
        /// Solves K u = F over the DOF not held (held DOF stay 0) by Gaussian elimination, for every column of F.
        /// Returns null where a pivot vanishes against its diagonal term: a mechanism.
        /// </summary>
        private static double[,] SolveFree(double[,] k, double[,] loads, bool[] held)
        {
            var free = Enumerable.Range(0, held.Length).Where(i => !held[i]).ToArray();
            int n = free.Length, m = loads.GetLength(1);
            var a = new double[n, n + m];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++) a[i, j] = k[free[i], free[j]];
                for (int c = 0; c < m; c++) a[i, n + c] = loads[free[i], c];
            }
            for (int p = 0; p < n; p++)
            {
                if (!(a[p, p] > 1e-10 * k[free[p], free[p]]))
                    return null;
                for (int i = p + 1; i < n; i++)
                {
                    double f = a[i, p] / a[p, p];
                    if (f == 0) continue;
                    for (int j = p; j < n + m; j++) a[i, j] -= f * a[p, j];
                }
            }
            var u = new double[held.Length, m];
            for (int c = 0; c < m; c++)
                for (int i = n - 1; i >= 0; i--)
                {
                    double s = a[i, n + c];
                    for (int j = i + 1; j < n; j++) s -= a[i, j] * u[free[j], c];
                    u[free[i], c] = s / a[i, i];
                }
            return u;
        }
    }

    internal class CaseResult
    {
        internal readonly Dictionary<int, BarResult> Bars = new Dictionary<int, BarResult>();
        internal readonly Dictionary<int, double[]> NodeDisplacements = new Dictionary<int, double[]>();
        internal readonly Dictionary<int, double[]> NodeReactions = new Dictionary<int, double[]>();
    }

    /// <summary>A bar as a frame element; after a solve, also its end displacements, end forces and span load (local).</summary>
    internal class BarResult
    {
        internal int Number;
        internal int[] Nodes;
        internal SectionData Section;
        internal MaterialData Material;
        private double length;
        private double[,] rotation;   // rows: local x, y, z in global coordinates
        private double[,] stiffness;  // local, 12 x 12
        private double[] displacements, endForces, spanLoad;

        internal static BarResult Create(RobotNode start, RobotNode end, SectionData section, MaterialData material)
        {
            var x = new[] { end.X - start.X, end.Y - start.Y, end.Z - start.Z };
            double length = Math.Sqrt(x.Sum(v => v * v));
            if (length < 1e-9)
                return null;
            for (int i = 0; i < 3; i++) x[i] /= length;
            var y = Math.Abs(x[2]) > 1 - 1e-9 ? new[] { 0.0, 1, 0 } : Normalize(Cross(new[] { 0.0, 0, 1 }, x));
            var z = Cross(x, y);
            var bar = new BarResult { Section = section, Material = material, length = length, rotation = new double[3, 3] };
            for (int j = 0; j < 3; j++)
            {
                bar.rotation[0, j] = x[j];
                bar.rotation[1, j] = y[j];
                bar.rotation[2, j] = z[j];
            }
            bar.stiffness = LocalStiffness(length, section, material);
            return bar;
        }

        private static double[] Cross(double[] a, double[] b)
        {
            return new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
        }

        private static double[] Normalize(double[] a)
        {
            double l = Math.Sqrt(a.Sum(v => v * v));
            return a.Select(v => v / l).ToArray();
        }

        /// <summary>DOF order: u v w rx ry rz at the start, then at the end.</summary>
        private static double[,] LocalStiffness(double l, SectionData s, MaterialData m)
        {
            var k = new double[12, 12];
            Action<int[], double[,], double> add = (dof, block, factor) =>
            {
                for (int i = 0; i < dof.Length; i++)
                    for (int j = 0; j < dof.Length; j++)
                        k[dof[i], dof[j]] += factor * block[i, j];
            };
            var bar = new double[,] { { 1, -1 }, { -1, 1 } };
            add(new[] { 0, 6 }, bar, m.E * s.A / l);
            add(new[] { 3, 9 }, bar, m.G * s.J / l);
            var bendingY = new double[,] { { 12, 6 * l, -12, 6 * l }, { 6 * l, 4 * l * l, -6 * l, 2 * l * l }, { -12, -6 * l, 12, -6 * l }, { 6 * l, 2 * l * l, -6 * l, 4 * l * l } };
            add(new[] { 1, 5, 7, 11 }, bendingY, m.E * s.Iz / (l * l * l));
            var bendingZ = new double[,] { { 12, -6 * l, -12, -6 * l }, { -6 * l, 4 * l * l, 6 * l, 2 * l * l }, { -12, 6 * l, 12, 6 * l }, { -6 * l, 2 * l * l, 6 * l, 4 * l * l } };
            add(new[] { 2, 4, 8, 10 }, bendingZ, m.E * s.Iy / (l * l * l));
            return k;
        }

        internal double[] ToLocal(double[] v)
        {
            var r = new double[3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++) r[i] += rotation[i, j] * v[j];
            return r;
        }

        private double[] ToGlobal(double[] v, int offset)
        {
            var r = new double[3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++) r[i] += rotation[j, i] * v[offset + j];
            return r;
        }

        private int GlobalDof(int local)
        {
            return 6 * Nodes[local / 6] + local % 6;
        }

        /// <summary>Adds T' k T to the global stiffness.</summary>
        internal void AddStiffness(double[,] k)
        {
            for (int a = 0; a < 12; a += 3)
                for (int b = 0; b < 12; b += 3)
                    for (int i = 0; i < 3; i++)
                        for (int j = 0; j < 3; j++)
                        {
                            double sum = 0;
                            for (int p = 0; p < 3; p++)
                                for (int q = 0; q < 3; q++)
                                    sum += rotation[p, i] * stiffness[a + p, b + q] * rotation[q, j];
                            k[GlobalDof(a + i), GlobalDof(b + j)] += sum;
                        }
        }

        /// <summary>The loads that a uniform local span load q puts on the two ends (local).</summary>
        private double[] EquivalentLoads(double[] q)
        {
            double l = length, h = l / 2, m = l * l / 12;
            return new[] { q[0] * h, q[1] * h, q[2] * h, 0, -q[2] * m, q[1] * m, q[0] * h, q[1] * h, q[2] * h, 0, q[2] * m, -q[1] * m };
        }

        internal void AddEquivalentLoads(double[] q, double[,] loads, int c)
        {
            var f = EquivalentLoads(q);
            for (int a = 0; a < 12; a += 3)
            {
                var g = ToGlobal(f, a);
                for (int i = 0; i < 3; i++) loads[GlobalDof(a + i), c] += g[i];
            }
        }

        /// <summary>A copy holding the end displacements and end forces (what the nodes exert on the bar) of case c.</summary>
        internal BarResult WithResults(double[,] u, int c, double[] q)
        {
            var copy = (BarResult)MemberwiseClone();
            copy.spanLoad = q;
            copy.displacements = new double[12];
            for (int a = 0; a < 12; a += 3)
            {
                var global = new double[3];
                for (int i = 0; i < 3; i++) global[i] = u[GlobalDof(a + i), c];
                var local = ToLocal(global);
                for (int i = 0; i < 3; i++) copy.displacements[a + i] = local[i];
            }
            var fixedEnd = EquivalentLoads(q);
            copy.endForces = new double[12];
            for (int i = 0; i < 12; i++)
            {
                for (int j = 0; j < 12; j++) copy.endForces[i] += stiffness[i, j] * copy.displacements[j];
                copy.endForces[i] -= fixedEnd[i];
            }
            return copy;
        }

        /// <summary>FX FY FZ MX MY MZ (local) at a relative position.</summary>
        internal double[] Forces(double position)
        {
            double s = position * length;
            var f = endForces;
            var q = spanLoad;
            return new[]
            {
                -(f[0] + q[0] * s), -(f[1] + q[1] * s), -(f[2] + q[2] * s), -f[3],
                -(f[4] + s * f[2] + q[2] * s * s / 2), -(f[5] - s * f[1] - q[1] * s * s / 2)
            };
        }

        /// <summary>UX UY UZ RX RY RZ (global) at a relative position.</summary>
        internal double[] Displacements(double position)
        {
            double t = position, l = length, d = 1 - t;
            var e = displacements;
            var q = spanLoad;
            double n1 = 1 - 3 * t * t + 2 * t * t * t, n2 = l * t * d * d, n3 = 3 * t * t - 2 * t * t * t, n4 = l * t * t * (t - 1);
            double m1 = 6 * t * (t - 1) / l, m2 = 1 - 4 * t + 3 * t * t, m3 = -m1, m4 = 3 * t * t - 2 * t;
            double span = l * l * l * t * t * d * d / 24, spanSlope = l * l * l * t * d * (1 - 2 * t) / 12;
            double eiz = Material.E * Section.Iz, eiy = Material.E * Section.Iy;
            var local = new[]
            {
                e[0] * d + e[6] * t + q[0] * l * l * t * d / (2 * Material.E * Section.A),
                n1 * e[1] + n2 * e[5] + n3 * e[7] + n4 * e[11] + q[1] * l * span / eiz,
                n1 * e[2] - n2 * e[4] + n3 * e[8] - n4 * e[10] + q[2] * l * span / eiy,
                e[3] * d + e[9] * t,
                -(m1 * e[2] - m2 * e[4] + m3 * e[8] - m4 * e[10]) - q[2] * spanSlope / eiy,
                m1 * e[1] + m2 * e[5] + m3 * e[7] + m4 * e[11] + q[1] * spanSlope / eiz
            };
            return ToGlobal(local, 0).Concat(ToGlobal(local, 3)).ToArray();
        }

        /// <summary>FXSX Smax SmaxMY SmaxMZ Smin SminMY SminMZ Torsion ShearY ShearZ at a relative position.</summary>
        internal double[] Stresses(double position)
        {
            var f = Forces(position);
            var s = Section;
            double fxsx = f[0] / s.A, my = Math.Abs(f[4]) / s.Wy, mz = Math.Abs(f[5]) / s.Wz;
            return new[] { fxsx, fxsx + my + mz, my, mz, fxsx - my - mz, -my, -mz, f[3] / s.Wx, f[1] / s.A, f[2] / s.A };
        }
    }

    public class RobotResultServer
    {
        internal Dictionary<int, CaseResult> Cases;

        public RobotExtremeResultServer Extremes { get; private set; }
        public RobotBarResultServer Bars { get; private set; }
        public RobotNodeResultServer Nodes { get; private set; }

        internal RobotResultServer()
        {
            Extremes = new RobotExtremeResultServer(this);
            Bars = new RobotBarResultServer(this);
            Nodes = new RobotNodeResultServer(this);
        }

        public IRobotResultStatusType Status
        {
            get { return Cases == null ? IRobotResultStatusType.I_RRST_NOT_AVAILABLE : IRobotResultStatusType.I_RRST_AVAILABLE; }
        }

        internal BarResult Bar(int bar, int loadCase)
        {
            BarResult result;
            if (!Case(loadCase).Bars.TryGetValue(bar, out result))
                throw new InvalidOperationException("No results for bar " + bar);
            return result;
        }

        internal double[] Node(Dictionary<int, double[]> values, int node)
        {
            double[] result;
            if (!values.TryGetValue(node, out result))
                throw new InvalidOperationException("No results for node " + node);
            return result;
        }

        internal CaseResult Case(int loadCase)
        {
            CaseResult result;
            if (Cases == null || !Cases.TryGetValue(loadCase, out result))
                throw new InvalidOperationException("No results for case " + loadCase);
            return result;
        }
    }

    public class RobotBarForceData
    {
        public double FX, FY, FZ, MX, MY, MZ;

        internal RobotBarForceData(double[] v)
        {
            FX = v[0]; FY = v[1]; FZ = v[2]; MX = v[3]; MY = v[4]; MZ = v[5];
        }
    }

    public class RobotReactionData
    {
        public double FX, FY, FZ, MX, MY, MZ;

        internal RobotReactionData(double[] v)
        {
            FX = v[0]; FY = v[1]; FZ = v[2]; MX = v[3]; MY = v[4]; MZ = v[5];
        }
    }

    public class RobotDisplacementData
    {
        public double UX, UY, UZ, RX, RY, RZ;

        internal RobotDisplacementData(double[] v)
        {
            UX = v[0]; UY = v[1]; UZ = v[2]; RX = v[3]; RY = v[4]; RZ = v[5];
        }
    }

    public class RobotBarStressData
    {
        public double FXSX, Smax, SmaxMY, SmaxMZ, Smin, SminMY, SminMZ, Torsion, ShearY, ShearZ;

        internal RobotBarStressData(double[] v)
        {
            FXSX = v[0]; Smax = v[1]; SmaxMY = v[2]; SmaxMZ = v[3]; Smin = v[4];
            SminMY = v[5]; SminMZ = v[6]; Torsion = v[7]; ShearY = v[8]; ShearZ = v[9];
        }
    }

    /// <summary>Local deflections are not computed by the stand-in: no job reads them.</summary>
    public class RobotBarDeflectionData
    {
    }

    public class RobotBarForceServer
    {
        private readonly RobotResultServer results;

        internal RobotBarForceServer(RobotResultServer results)
        {
            this.results = results;
        }

        public RobotBarForceData Value(int bar, int loadCase, double position)
        {
            return new RobotBarForceData(results.Bar(bar, loadCase).Forces(position));
        }
    }

    public interface IRobotBarStressServer
    {
        RobotBarStressData Value(int bar, int loadCase, double position);
    }

    public interface IRobotBarDeflectionServer
    {
        RobotBarDeflectionData Value(int bar, int loadCase, double position);
    }

    public interface IRobotBarDisplacementServer
    {
        /// <summary>The last argument is not used by the stand-in.</summary>
        RobotDisplacementData Value(int bar, double position, int loadCase, int part);
    }

    public class RobotBarResultServer : IRobotBarStressServer, IRobotBarDeflectionServer, IRobotBarDisplacementServer
    {
        private readonly RobotResultServer results;

        internal RobotBarResultServer(RobotResultServer results)
        {
            this.results = results;
            Forces = new RobotBarForceServer(results);
        }

        public RobotBarForceServer Forces { get; private set; }
        public IRobotBarStressServer Stresses { get { return this; } }
        public IRobotBarDeflectionServer Deflections { get { return this; } }
        public IRobotBarDisplacementServer Displacements { get { return this; } }

        RobotBarStressData IRobotBarStressServer.Value(int bar, int loadCase, double position)
        {
            return new RobotBarStressData(results.Bar(bar, loadCase).Stresses(position));
        }

        RobotBarDeflectionData IRobotBarDeflectionServer.Value(int bar, int loadCase, double position)
        {
            // This stub always throws here. Robot's bar deflection server instead returns the
            // bar's deflection values at the given position.
            throw new NotSupportedException("Bar deflections are not computed by the RobotOM stand-in");
        }

        RobotDisplacementData IRobotBarDisplacementServer.Value(int bar, double position, int loadCase, int part)
        {
            return new RobotDisplacementData(results.Bar(bar, loadCase).Displacements(position));
        }
    }

    public interface IRobotNodeDisplacementServer
    {
        RobotDisplacementData Value(int node, int loadCase);
    }

    public interface IRobotReactionServer
    {
        RobotReactionData Value(int node, int loadCase);
    }

    public class RobotNodeResultServer : IRobotNodeDisplacementServer, IRobotReactionServer
    {
        private readonly RobotResultServer results;

        internal RobotNodeResultServer(RobotResultServer results)
        {
            this.results = results;
        }

        public IRobotNodeDisplacementServer Displacements { get { return this; } }
        public IRobotReactionServer Reactions { get { return this; } }

        RobotDisplacementData IRobotNodeDisplacementServer.Value(int node, int loadCase)
        {
            return new RobotDisplacementData(results.Node(results.Case(loadCase).NodeDisplacements, node));
        }

        RobotReactionData IRobotReactionServer.Value(int node, int loadCase)
        {
            return new RobotReactionData(results.Node(results.Case(loadCase).NodeReactions, node));
        }
    }

    /// <summary>The selections of an extreme search, one per object type.</summary>
    public class RobotSelectionSet
    {
        private readonly Dictionary<IRobotObjectType, RobotSelection> selections = new Dictionary<IRobotObjectType, RobotSelection>();

        public void Set(IRobotObjectType type, RobotSelection selection)
        {
            selections[type] = selection;
        }

        internal IEnumerable<int> Numbers(IRobotObjectType type)
        {
            RobotSelection selection;
            if (!selections.TryGetValue(type, out selection))
                yield break;
            for (int i = 1; i <= selection.Count; i++)
                yield return selection.Get(i);
        }
    }

    public interface RobotExtremeParams
    {
        int BarDivision { get; set; }
        RobotSelectionSet Selection { get; }
        IRobotExtremeValueType ValueType { get; set; }
    }

    public class RobotExtremeParamsClass : RobotExtremeParams
    {
        private readonly RobotSelectionSet selection = new RobotSelectionSet();

        public int BarDivision { get; set; }
        public RobotSelectionSet Selection { get { return selection; } }
        public IRobotExtremeValueType ValueType { get; set; }
    }

    public class RobotExtremeValue
    {
        public double Value { get; internal set; }
        /// <summary>Relative position along the bar.</summary>
        public double Position { get; internal set; }
        public int Bar { get; internal set; }
        public int Case { get; internal set; }
    }

    public class RobotExtremeResultServer
    {
        private readonly RobotResultServer results;

        internal RobotExtremeResultServer(RobotResultServer results)
        {
            this.results = results;
        }

        public RobotExtremeValue MaxValue(RobotExtremeParams parameters)
        {
            return Find(parameters, 1);
        }

        public RobotExtremeValue MinValue(RobotExtremeParams parameters)
        {
            return Find(parameters, -1);
        }

        /// <summary>The largest (sign 1) or smallest (sign -1) value over the selected bars or nodes and cases.</summary>
        private RobotExtremeValue Find(RobotExtremeParams parameters, int sign)
        {
            int type = (int)parameters.ValueType;
            bool onBars = type < (int)IRobotExtremeValueType.I_EVT_REACTION_FX;
            int divisions = Math.Max(parameters.BarDivision, 2);
            RobotExtremeValue best = null;
            foreach (int loadCase in parameters.Selection.Numbers(IRobotObjectType.I_OT_CASE))
            {
                var caseResult = results.Case(loadCase);
                var objects = parameters.Selection.Numbers(onBars ? IRobotObjectType.I_OT_BAR : IRobotObjectType.I_OT_NODE);
                foreach (int number in objects)
                    for (int p = 0; p < (onBars ? divisions : 1); p++)
                    {
                        double position = (double)p / (divisions - 1), value;
                        if (onBars)
                        {
                            var bar = results.Bar(number, loadCase);
                            var all = type < 6 ? bar.Forces(position) : type < 12 ? bar.Displacements(position) : bar.Stresses(position);
                            value = all[type < 6 ? type : type < 12 ? type - 6 : type - 12];
                        }
                        else if (type < (int)IRobotExtremeValueType.I_EVT_DISPLACEMENT_NODE_UX)
                            value = results.Node(caseResult.NodeReactions, number)[type - 22];
                        else
                            value = results.Node(caseResult.NodeDisplacements, number)[type - 28];
                        if (best == null || sign * value > sign * best.Value)
                            best = new RobotExtremeValue { Value = value, Position = onBars ? position : 0, Bar = onBars ? number : 0, Case = loadCase };
                    }
            }
            if (best == null)
                throw new InvalidOperationException("No bar, node or case selected");
            return best;
        }
    }
}
