// Stand-in for Grasshopper's kernel (Grasshopper cannot be had here): goo, data trees, parameters with wires and set
// values, components with runtime messages, and a document whose plain solver solves each component from its inputs'
// wired or set data (once per item of its item inputs), in wiring order, passing results downstream.
// ExpireSolution(true) during a solve re-solves once that solve has ended. Only what the plug-in's C# uses, and what
// the example host uses to play Grasshopper (AddObject, AddSource, SetPersistentData, NewSolution).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Display;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        object ScriptVariable();
        bool CastTo<Q>(ref Q target);
        bool CastFrom(object source);
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        public T Value { get; set; }
        public abstract bool IsValid { get; }
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract IGH_Goo Duplicate();
        public virtual object ScriptVariable() => Value;
        public virtual bool CastTo<Q>(ref Q target) => false;
        public virtual bool CastFrom(object source) => false;
        public override string ToString() => Value?.ToString() ?? "<null>";
    }

    /// <summary>Any value that is not goo travels wrapped in this.</summary>
    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper(object value) { Value = value; }
        public override bool IsValid => Value != null;
        public override string TypeName => Value?.GetType().Name ?? "null";
        public override string TypeDescription => "A wrapped " + TypeName;
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(Value);
    }
}

namespace Grasshopper.Kernel.Data
{
    public interface IGH_Structure
    {
        int DataCount { get; }
        bool IsEmpty { get; }
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
    }

    /// <summary>
    /// This stub keeps no branch paths and Append always adds to the last branch, so data stays in
    /// one branch. Grasshopper's structure keys each branch by a path.
    /// </summary>
    public class GH_Structure<T> : IGH_Structure where T : IGH_Goo
    {
        public List<List<T>> Branches { get; } = new List<List<T>>();
        public int DataCount => Branches.Sum(b => b.Count);
        public bool IsEmpty => DataCount == 0;
        public IEnumerable<IGH_Goo> AllData(bool skipNulls) => Branches.SelectMany(b => b).Where(g => !skipNulls || g != null).Cast<IGH_Goo>();
        public void Append(T data)
        {
            if (Branches.Count == 0) Branches.Add(new List<T>());
            Branches.Last().Add(data);
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>The one parameter kind here: it holds any goo; values are converted when a component reads them.</summary>
    public class Param_GenericObject : IGH_Param
    {
        internal Param_GenericObject(GH_Component owner, string name, string nickname, string description, GH_ParamAccess access)
        {
            Owner = owner; Name = name; NickName = nickname; Description = description; Access = access;
        }
        internal GH_Component Owner { get; }
        internal List<IGH_Goo> PersistentData { get; } = new List<IGH_Goo>();
        public string Name { get; }
        public string NickName { get; }
        public string Description { get; }
        public GH_ParamAccess Access { get; }
        public bool Optional { get; set; }
        public IList<IGH_Param> Sources { get; } = new List<IGH_Param>();
        public IGH_Structure VolatileData => Data;
        public int VolatileDataCount => Data.DataCount;
        internal GH_Structure<IGH_Goo> Data { get; set; } = new GH_Structure<IGH_Goo>();

        public void AddSource(IGH_Param source) => Sources.Add(source);

        public void SetPersistentData(params object[] values)
        {
            PersistentData.Clear();
            PersistentData.AddRange(values.Select(GH_Component.ToGoo));
        }

        /// <summary>Collects the sources' data, or the set values where nothing is wired.</summary>
        internal void Collect()
        {
            Data = new GH_Structure<IGH_Goo>();
            // Wired data from every source is flattened into one list, in source order, whereas
            // Grasshopper keeps each source's tree structure.
            var items = Sources.Count > 0 ? Sources.SelectMany(s => s.VolatileData.AllData(true)) : PersistentData;
            foreach (IGH_Goo goo in items) Data.Append(goo);
        }
    }
}

namespace Grasshopper.Kernel
{
    [Flags]
    public enum GH_Exposure { hidden = 1, primary = 2, secondary = 4, tertiary = 8 }
    public enum GH_ParamAccess { item, list, tree }
    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }

    public interface IGH_Param
    {
        string Name { get; }
        string NickName { get; }
        GH_ParamAccess Access { get; }
        bool Optional { get; set; }
        IList<IGH_Param> Sources { get; }
        IGH_Structure VolatileData { get; }
        int VolatileDataCount { get; }
        void AddSource(IGH_Param source);
        void SetPersistentData(params object[] values);
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int paramIndex, object data);
    }

    public interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
    }

    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(DisplayPipeline display) { Display = display; }
        public DisplayPipeline Display { get; }
    }

    public class GH_ComponentParamServer
    {
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
    }

    public abstract class GH_Component
    {
        readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();
        protected GH_ComponentAttributes m_attributes;

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subCategory;
            RegisterInputParams(new GH_InputParamManager(this, Params.Input));
            RegisterOutputParams(new GH_OutputParamManager(this, Params.Output));
            CreateAttributes();
        }

        public string Name { get; }
        public string NickName { get; }
        public string Description { get; }
        public string Category { get; }
        public string SubCategory { get; }
        public bool Locked { get; set; }
        public bool Hidden { get; set; }
        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();
        public GH_ComponentAttributes Attributes => m_attributes;
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        public abstract Guid ComponentGuid { get; }
        protected virtual Bitmap Icon => null;
        public Bitmap Icon_24x24 => Icon;
        internal GH_Document Document { get; set; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        public virtual void CreateAttributes() => m_attributes = new GH_ComponentAttributes(this);
        public virtual void DrawViewportWires(IGH_PreviewArgs args) { }

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) =>
            messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        public void ClearRuntimeMessages() => messages.Clear();
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) =>
            messages.Where(m => m.Key == level).Select(m => m.Value).ToList();

        /// <summary>Asks the document for a new solution; during a solve it comes once that solve has ended.</summary>
        public void ExpireSolution(bool recompute)
        {
            if (recompute) Document?.NewSolution(false);
        }

        /// <summary>Nothing is on screen here, so there is nothing to redraw.</summary>
        public void OnDisplayExpired(bool redraw) { }

        /// <summary>Solves once per item of the longest item input (a shorter one repeats its last item; list inputs are
        /// whole each time), appending each run's results to the outputs. A run that throws shows its message as an
        /// Error and outputs nothing.</summary>
        public void ComputeData()
        {
            ClearRuntimeMessages();
            foreach (Param_GenericObject input in Params.Input) input.Collect();
            foreach (Param_GenericObject output in Params.Output) output.Data = new GH_Structure<IGH_Goo>();
            // In this stub, an empty input that is not Optional does not stop a run, and Optional
            // is never checked. Grasshopper skips solving and warns that the input failed to
            // collect data.
            int runs = Math.Max(1, Params.Input.Where(p => p.Access == GH_ParamAccess.item).Select(p => p.VolatileDataCount).DefaultIfEmpty().Max());
            for (int run = 0; run < runs; run++)
            {
                var access = new DataAccess(this, run);
                try { SolveInstance(access); }
                catch (Exception e) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message); continue; }
                foreach (var result in access.Results) ((Param_GenericObject)Params.Output[result.Key]).Data.Append(result.Value);
            }
        }

        internal static IGH_Goo ToGoo(object value) => value as IGH_Goo ?? new GH_ObjectWrapper(value);

        public class GH_InputParamManager : GH_ParamManager
        {
            internal GH_InputParamManager(GH_Component owner, List<IGH_Param> list) : base(owner, list) { }
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddScriptVariableParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double defaultValue) => Add(name, nickname, description, access, defaultValue);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int defaultValue) => Add(name, nickname, description, access, defaultValue);
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool defaultValue) => Add(name, nickname, description, access, defaultValue);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string defaultValue) => Add(name, nickname, description, access, defaultValue);
        }

        public class GH_OutputParamManager : GH_ParamManager
        {
            internal GH_OutputParamManager(GH_Component owner, List<IGH_Param> list) : base(owner, list) { }
        }

        public abstract class GH_ParamManager
        {
            readonly GH_Component owner;
            readonly List<IGH_Param> list;
            internal GH_ParamManager(GH_Component owner, List<IGH_Param> list) { this.owner = owner; this.list = list; }
            public int ParamCount => list.Count;
            public IGH_Param this[int index] => list[index];
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access);

            protected int Add(string name, string nickname, string description, GH_ParamAccess access, params object[] defaults)
            {
                var param = new Param_GenericObject(owner, name, nickname, description, access);
                param.SetPersistentData(defaults);
                list.Add(param);
                return list.Count - 1;
            }
        }

        class DataAccess : IGH_DataAccess
        {
            readonly GH_Component component;
            readonly int run;
            public DataAccess(GH_Component component, int run) { this.component = component; this.run = run; }
            public List<KeyValuePair<int, IGH_Goo>> Results { get; } = new List<KeyValuePair<int, IGH_Goo>>();

            IEnumerable<IGH_Goo> Input(int index) => component.Params.Input[index].VolatileData.AllData(true);

            static bool Convert<T>(IGH_Goo goo, out T value)
            {
                value = default(T);
                // Conversion here only takes a value already of the asked type, or converts an
                // IConvertible through ChangeType, unlike Grasshopper, whose parameters cast
                // through their own goo types.
                object data = goo is T ? goo : goo.ScriptVariable();
                if (data is T typed) value = typed;
                else if (data is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
                    value = (T)System.Convert.ChangeType(data, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                else return false;
                return true;
            }

            public bool GetData<T>(int index, ref T destination)
            {
                IGH_Goo goo = Input(index).Take(run + 1).LastOrDefault();
                if (goo == null || !Convert(goo, out T value)) return false;
                destination = value;
                return true;
            }

            public bool GetDataList<T>(int index, List<T> list)
            {
                foreach (IGH_Goo goo in Input(index))
                    if (Convert(goo, out T value)) list.Add(value);
                return Input(index).Any();
            }

            public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
            {
                tree = new GH_Structure<T>();
                foreach (IGH_Goo goo in Input(index)) tree.Append((T)goo);
                return true;
            }

            public bool SetData(int paramIndex, object data)
            {
                if (data == null) return false;
                Results.Add(new KeyValuePair<int, IGH_Goo>(paramIndex, ToGoo(data)));
                return true;
            }
        }
    }

    /// <summary>A canvas of components; NewSolution solves each, upstream components first.</summary>
    public class GH_Document
    {
        bool solving, expiredDuringSolve;
        public List<GH_Component> Objects { get; } = new List<GH_Component>();

        public bool AddObject(GH_Component obj, bool update)
        {
            obj.Document = this;
            Objects.Add(obj);
            if (update) NewSolution(false);
            return true;
        }

        public void NewSolution(bool expireAllObjects)
        {
            if (solving)
            {
                expiredDuringSolve = true;
                return;
            }
            expiredDuringSolve = false;
            Solve();
            if (expiredDuringSolve) Solve();
            expiredDuringSolve = false;
        }

        void Solve()
        {
            solving = true;
            try
            {
                // Every component recomputes on each solve, whether or not anything expired,
                // unlike Grasshopper, which recomputes only expired objects.
                foreach (GH_Component component in Objects.OrderBy(Depth)) component.ComputeData();
            }
            finally
            {
                solving = false;
            }
        }

        static int Depth(GH_Component component) =>
            component.Params.Input.SelectMany(p => p.Sources).Select(s => Depth(((Param_GenericObject)s).Owner) + 1).DefaultIfEmpty(0).Max();
    }

    public static class GH_FontServer
    {
        public static Font Standard { get; } = new Font(FontFamily.GenericSansSerif, 8f);
    }
}
