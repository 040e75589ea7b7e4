// Stand-in for RobotOM, the COM API of Autodesk Robot Structural Analysis (RSA): the document part.
// Written from DynamoSimulation.RSA's call sites, not from RSA: an application holding one project whose
// structure keeps nodes, bars, labels, load cases with their records, and selections. A new project
// carries the default labels below (SI units: m, N, Pa). The calculation and the results are in Analysis.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RobotOM
{
    public enum IRobotWindowState { I_WS_MAXIMIZE }

    public enum IRobotProjectType { I_PT_SHELL, I_PT_TRUSS_3D, I_PT_BUILDING }

    public enum IRobotObjectType { I_OT_NODE, I_OT_BAR, I_OT_CASE, I_OT_PANEL, I_OT_OBJECT }

    /// <summary>Label types; the code also casts 1, 2, 15 (node) and 4, 5, 6, 16 (bar) from AttributeTypes.</summary>
    public enum IRobotLabelType { I_LT_SUPPORT = 0, I_LT_BAR_SECTION = 3, I_LT_MATERIAL = 8 }

    public enum IRobotCaseNature { I_CN_PERMANENT = 0, I_CN_EXPLOATATION = 1, I_CN_WIND = 2, I_CN_SNOW = 3, I_CN_ACCIDENTAL = 5 }

    public enum IRobotCaseType { I_CT_SIMPLE = 0, I_CT_COMBINATION = 1 }

    public enum IRobotCaseAnalizeType { I_CAT_STATIC_LINEAR }

    public enum IRobotCombinationType { I_CBT_ULS, I_CBT_SLS }

    public enum IRobotLoadRecordType { I_LRT_NODE_FORCE, I_LRT_BAR_UNIFORM, I_LRT_DEAD }

    /// <summary>Value indices of a dead-weight record: its direction, its coefficient and the whole-structure flag.</summary>
    public enum IRobotDeadRecordValues { I_DRV_X = 0, I_DRV_Y = 1, I_DRV_Z = 2, I_DRV_COEFF = 3, I_DRV_ENTIRE_STRUCTURE = 4 }

    public interface RobotApplication
    {
        double Version { get; }
        RobotWindow Window { get; }
        int Interactive { get; set; }
        int Visible { get; set; }
        RobotProject Project { get; }
    }

    public class RobotApplicationClass : RobotApplication
    {
        private readonly RobotWindow window = new RobotWindow();
        private readonly RobotProject project = new RobotProject();

        /// <summary>
        /// Always 15.0 in this stub, whereas the real application reports the version of the Robot
        /// that is running.
        /// </summary>
        public double Version { get { return 15.0; } }
        public RobotWindow Window { get { return window; } }
        public int Interactive { get; set; }
        public int Visible { get; set; }
        public RobotProject Project { get { return project; } }
    }

    public class RobotWindow
    {
        public IRobotWindowState State { get; set; }
    }

    public class RobotProject
    {
        public int IsActive { get; private set; }
        public IRobotProjectType Type { get; private set; }
        public RobotStructure Structure { get; private set; }
        public RobotCalcEngine CalcEngine { get; private set; }
        public RobotViewMngr ViewMngr { get; private set; }

        /// <summary>Starts an empty document of that type with the default labels.</summary>
        public void New(IRobotProjectType type)
        {
            Type = type;
            Structure = new RobotStructure();
            CalcEngine = new RobotCalcEngine(Structure);
            ViewMngr = new RobotViewMngr();
            IsActive = 1;
        }
    }

    /// <summary>
    /// Refresh does nothing in this stub, while Robot's view manager redraws its open views.
    /// </summary>
    public class RobotViewMngr
    {
        /// <summary>Nothing to draw in the stand-in.</summary>
        public void Refresh()
        {
        }
    }

    public class RobotStructure
    {
        public RobotNodeServer Nodes { get; private set; }
        public RobotBarServer Bars { get; private set; }
        public RobotLabelServer Labels { get; private set; }
        public RobotCaseServer Cases { get; private set; }
        public RobotResultServer Results { get; private set; }
        public RobotSelectionFactory Selections { get; private set; }

        internal RobotStructure()
        {
            Labels = new RobotLabelServer();
            Nodes = new RobotNodeServer(Labels);
            Bars = new RobotBarServer(Labels);
            Cases = new RobotCaseServer();
            Results = new RobotResultServer();
            Selections = new RobotSelectionFactory();
        }
    }

    public class RobotSelectionFactory
    {
        /// <summary>
        /// The object type is ignored, so every selection takes any number. Robot instead makes a
        /// selection of the given type.
        /// </summary>
        public RobotSelection Create(IRobotObjectType type)
        {
            return new RobotSelection();
        }
    }

    /// <summary>A set of object numbers, written and read as text ("1 2 3").</summary>
    public class RobotSelection
    {
        private readonly SortedSet<int> numbers = new SortedSet<int>();

        public int Count { get { return numbers.Count; } }

        public void FromText(string text)
        {
            numbers.Clear();
            // Only plain integers split by spaces or commas are read. Robot's range text such as
            // "1to5" throws FormatException here, though Robot accepts it.
            foreach (var part in text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                numbers.Add(int.Parse(part, CultureInfo.InvariantCulture));
        }

        public string ToText()
        {
            return string.Join(" ", numbers);
        }

        /// <summary>The number at a 1-based index.</summary>
        public int Get(int index)
        {
            return numbers.ElementAt(index - 1);
        }

        public bool Contains(int number)
        {
            return numbers.Contains(number);
        }
    }

    public interface IRobotCollection
    {
        int Count { get; }
        object Get(int index);
    }

    /// <summary>A read-only list, 1-based.</summary>
    public abstract class RobotList<T>
    {
        internal readonly List<T> Items;

        internal RobotList(IEnumerable<T> items)
        {
            Items = items.ToList();
        }

        public int Count { get { return Items.Count; } }

        /// <summary>The item at a 1-based index.</summary>
        public T Get(int index)
        {
            return Items[index - 1];
        }
    }

    internal class RobotCollection : RobotList<object>, IRobotCollection
    {
        internal RobotCollection(IEnumerable<object> items) : base(items)
        {
        }
    }

    public abstract class RobotNumbered
    {
        public int Number { get; internal set; }
    }

    /// <summary>Objects numbered from 1, kept in number order.</summary>
    public abstract class RobotServer<T> where T : RobotNumbered
    {
        internal readonly SortedDictionary<int, T> Items = new SortedDictionary<int, T>();

        public int FreeNumber
        {
            get
            {
                int number = 1;
                while (Items.ContainsKey(number)) number++;
                return number;
            }
        }

        public int Exist(int number)
        {
            return Items.ContainsKey(number) ? 1 : 0;
        }

        public void Delete(int number)
        {
            Items.Remove(number);
        }

        public IRobotCollection GetAll()
        {
            return new RobotCollection(Items.Values);
        }

        internal T Find(int number)
        {
            T item;
            return Items.TryGetValue(number, out item) ? item : null;
        }

        internal T Add(int number, T item)
        {
            item.Number = number;
            Items[number] = item;
            return item;
        }
    }

    /// <summary>A node or a bar: an object that carries at most one label of each type.</summary>
    public abstract class RobotDataObject : RobotNumbered
    {
        private readonly Dictionary<IRobotLabelType, RobotLabel> labels = new Dictionary<IRobotLabelType, RobotLabel>();
        private readonly RobotLabelServer labelServer;

        internal RobotDataObject(RobotLabelServer labelServer)
        {
            this.labelServer = labelServer;
        }

        public int HasLabel(IRobotLabelType type)
        {
            return labels.ContainsKey(type) ? 1 : 0;
        }

        /// <summary>Gives the object the label of that type and name; a name that the document lacks is refused.</summary>
        public void SetLabel(IRobotLabelType type, string name)
        {
            var label = labelServer.Find(type, name);
            if (label == null)
                throw new ArgumentException("No label " + name + " of type " + type + " in the document");
            labels[type] = label;
        }

        public void RemoveLabel(IRobotLabelType type)
        {
            labels.Remove(type);
        }

        internal RobotLabel GetLabel(IRobotLabelType type)
        {
            RobotLabel label;
            return labels.TryGetValue(type, out label) ? label : null;
        }
    }

    public abstract class RobotDataServer<T> : RobotServer<T> where T : RobotDataObject
    {
        internal readonly RobotLabelServer Labels;

        internal RobotDataServer(RobotLabelServer labels)
        {
            Labels = labels;
        }

        /// <summary>Sets the label on each selected object that exists.</summary>
        public void SetLabel(RobotSelection selection, IRobotLabelType type, string name)
        {
            for (int i = 1; i <= selection.Count; i++)
            {
                var item = Find(selection.Get(i));
                if (item != null) item.SetLabel(type, name);
            }
        }
    }

    public class RobotNode : RobotDataObject
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        internal RobotNode(RobotLabelServer labels) : base(labels)
        {
        }
    }

    public class RobotBar : RobotDataObject
    {
        public int StartNode { get; set; }
        public int EndNode { get; set; }

        internal RobotBar(RobotLabelServer labels) : base(labels)
        {
        }
    }

    public class RobotNodeServer : RobotDataServer<RobotNode>
    {
        internal RobotNodeServer(RobotLabelServer labels) : base(labels)
        {
        }

        public void Create(int number, double x, double y, double z)
        {
            Add(number, new RobotNode(Labels) { X = x, Y = y, Z = z });
        }

        /// <summary>The node of that number, null where there is none.</summary>
        public RobotNode Get(int number)
        {
            return Find(number);
        }
    }

    public class RobotBarServer : RobotDataServer<RobotBar>
    {
        internal RobotBarServer(RobotLabelServer labels) : base(labels)
        {
        }

        public void Create(int number, int startNode, int endNode)
        {
            Add(number, new RobotBar(Labels) { StartNode = startNode, EndNode = endNode });
        }

        /// <summary>The bar of that number, null where there is none.</summary>
        public RobotBar Get(int number)
        {
            return Find(number);
        }
    }

    public interface IRobotLabel
    {
        IRobotLabelType Type { get; }
        string Name { get; }
        object Data { get; }
    }

    /// <summary>What a section label holds (m2, m4, m3).</summary>
    public interface IRobotBarSectionData
    {
    }

    internal class SectionData : IRobotBarSectionData
    {
        internal double A, Iy, Iz, J, Wy, Wz, Wx;
    }

    /// <summary>Young's and shear moduli (Pa) and unit weight (N/m3).</summary>
    internal class MaterialData
    {
        internal double E, G, UnitWeight;
    }

    /// <summary>The DOF a support holds, in the order UX UY UZ RX RY RZ.</summary>
    internal class SupportData
    {
        internal bool[] Held;
    }

    internal class RobotLabel : IRobotLabel
    {
        public IRobotLabelType Type { get; internal set; }
        public string Name { get; internal set; }
        public object Data { get; internal set; }
    }

    public class RobotNamesArray : RobotList<string>
    {
        internal RobotNamesArray(IEnumerable<string> names) : base(names)
        {
        }

        /// <summary>The 1-based index of the name, searched from a 1-based start; 0 where absent.</summary>
        public int Find(string name, int start)
        {
            int index = Items.IndexOf(name, Math.Max(start - 1, 0));
            return index + 1;
        }
    }

    public class RobotLabelServer
    {
        private readonly List<RobotLabel> labels = new List<RobotLabel>();

        internal RobotLabelServer()
        {
            Add(IRobotLabelType.I_LT_SUPPORT, "Fixed", new SupportData { Held = new[] { true, true, true, true, true, true } });
            Add(IRobotLabelType.I_LT_SUPPORT, "Pinned", new SupportData { Held = new[] { true, true, true, false, false, false } });
            Add(IRobotLabelType.I_LT_MATERIAL, "STEEL", new MaterialData { E = 210e9, G = 81e9, UnitWeight = 77e3 });
            Add(IRobotLabelType.I_LT_BAR_SECTION, "IPE 300", new SectionData { A = 5.381e-3, Iy = 8.356e-5, Iz = 6.038e-6, J = 2.012e-7, Wy = 5.571e-4, Wz = 8.05e-5, Wx = 1.88e-5 });
            Add(IRobotLabelType.I_LT_BAR_SECTION, "HEA 200", new SectionData { A = 5.383e-3, Iy = 3.692e-5, Iz = 1.336e-5, J = 2.098e-7, Wy = 3.886e-4, Wz = 1.336e-4, Wx = 2.098e-5 });
            // bar release, offset, cable and member type: kept on the bars, not analysed
            Add((IRobotLabelType)4, "Pinned-Pinned", null);
            Add((IRobotLabelType)5, "Offset 1", null);
            Add((IRobotLabelType)6, "Cable 1", null);
            Add((IRobotLabelType)16, "Beam", null);
        }

        private void Add(IRobotLabelType type, string name, object data)
        {
            labels.Add(new RobotLabel { Type = type, Name = name, Data = data });
        }

        internal RobotLabel Find(IRobotLabelType type, string name)
        {
            return labels.FirstOrDefault(l => l.Type == type && l.Name == name);
        }

        public RobotNamesArray GetAvailableNames(IRobotLabelType type)
        {
            return new RobotNamesArray(labels.Where(l => l.Type == type).Select(l => l.Name));
        }

        /// <summary>A new label, not stored, named newName and holding the data of the label templateName.</summary>
        public IRobotLabel CreateLike(IRobotLabelType type, string templateName, string newName)
        {
            var template = Find(type, templateName);
            return new RobotLabel { Type = type, Name = newName, Data = template == null ? null : template.Data };
        }
    }

    public interface IRobotCase
    {
        int Number { get; }
        string Name { get; set; }
        IRobotCaseNature Nature { get; set; }
        IRobotCaseType Type { get; }
    }

    public interface IRobotSimpleCase : IRobotCase
    {
        IRobotLoadRecordMngr Records { get; }
    }

    public class RobotCase : RobotNumbered, IRobotCase
    {
        public string Name { get; set; }
        public IRobotCaseNature Nature { get; set; }
        public IRobotCaseType Type { get; internal set; }
    }

    public class RobotSimpleCase : RobotCase, IRobotSimpleCase
    {
        private readonly RobotLoadRecordMngr records = new RobotLoadRecordMngr();

        public IRobotLoadRecordMngr Records { get { return records; } }
    }

    public class RobotCaseServer : RobotServer<RobotCase>
    {
        /// <summary>
        /// The analysis type is ignored by this stub.
        /// </summary>
        public IRobotSimpleCase CreateSimple(int number, string name, IRobotCaseNature nature, IRobotCaseAnalizeType analizeType)
        {
            return (IRobotSimpleCase)Add(number, new RobotSimpleCase { Name = name, Nature = nature, Type = IRobotCaseType.I_CT_SIMPLE });
        }

        /// <summary>
        /// The combination type and analysis type are ignored by this stub; the new case keeps only
        /// its name, nature and the combination case type.
        /// </summary>
        public IRobotCase CreateCombination(int number, string name, IRobotCombinationType combinationType, IRobotCaseNature nature, IRobotCaseAnalizeType analizeType)
        {
            return Add(number, new RobotCase { Name = name, Nature = nature, Type = IRobotCaseType.I_CT_COMBINATION });
        }

        /// <summary>The case of that number, null where there is none.</summary>
        public IRobotCase Get(int number)
        {
            return Find(number);
        }

        public void DeleteMany(RobotSelection selection)
        {
            for (int i = 1; i <= selection.Count; i++)
                Delete(selection.Get(i));
        }
    }

    public interface IRobotLoadRecord
    {
        IRobotLoadRecordType Type { get; }
        RobotSelection Objects { get; }
        double GetValue(short index);
        void SetValue(short index, double value);
    }

    public class RobotLoadRecord : IRobotLoadRecord
    {
        private readonly double[] values = new double[6];

        public IRobotLoadRecordType Type { get; internal set; }
        public RobotSelection Objects { get; private set; }

        internal RobotLoadRecord(IRobotLoadRecordType type)
        {
            Type = type;
            Objects = new RobotSelection();
        }

        public double GetValue(short index)
        {
            return values[index];
        }

        public void SetValue(short index, double value)
        {
            values[index] = value;
        }
    }

    public interface IRobotLoadRecordMngr
    {
        int Count { get; }
        int New(IRobotLoadRecordType type);
        IRobotLoadRecord Get(int index);
        void Delete(int index);
    }

    /// <summary>The ordered load records of a simple case, 1-based.</summary>
    public class RobotLoadRecordMngr : IRobotLoadRecordMngr
    {
        private readonly List<RobotLoadRecord> records = new List<RobotLoadRecord>();

        public int Count { get { return records.Count; } }

        /// <summary>Appends a record and returns its index.</summary>
        public int New(IRobotLoadRecordType type)
        {
            records.Add(new RobotLoadRecord(type));
            return records.Count;
        }

        /// <summary>The record at a 1-based index, null past the end.</summary>
        public IRobotLoadRecord Get(int index)
        {
            return index >= 1 && index <= records.Count ? records[index - 1] : null;
        }

        /// <summary>Removes the record at a 1-based index; the later ones move up.</summary>
        public void Delete(int index)
        {
            if (index >= 1 && index <= records.Count)
                records.RemoveAt(index - 1);
        }
    }
}
