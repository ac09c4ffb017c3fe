// Stand-in for Grasshopper.dll (Grasshopper.Kernel), the host that loads Fern: only what the plug-in and the start call.
using System;
using System.Collections.Generic;
using System.Drawing;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }

    public enum GH_RuntimeMessageLevel { Remark, Warning, Error }

    /// <summary>A component's input or output; an output holds the value its last solution set.</summary>
    public class GH_Param
    {
        public string NickName { get; set; }
        public GH_String VolatileData { get; set; }
    }

    public abstract class GH_ParamManager
    {
        private readonly List<GH_Param> parameters;

        internal GH_ParamManager(List<GH_Param> parameters) { this.parameters = parameters; }

        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access)
        {
            // Name, description and access are ignored here and a plain param with only the
            // nickname is added; Grasshopper's version builds a text param that keeps all of them.
            parameters.Add(new GH_Param { NickName = nickname });
            return parameters.Count - 1;
        }
    }

    public class GH_InputParamManager : GH_ParamManager
    {
        internal GH_InputParamManager(List<GH_Param> parameters) : base(parameters) { }
    }

    public class GH_OutputParamManager : GH_ParamManager
    {
        internal GH_OutputParamManager(List<GH_Param> parameters) : base(parameters) { }
    }

    public class GH_ComponentParamServer
    {
        private readonly GH_Component owner;

        internal GH_ComponentParamServer(GH_Component owner) { this.owner = owner; }

        public List<GH_Param> Input { get; } = new List<GH_Param>();
        public List<GH_Param> Output { get; } = new List<GH_Param>();

        public void OnParametersChanged() => owner.m_attributes?.ExpireLayout();
    }

    public interface IGH_DataAccess
    {
        bool SetData(int paramIndex, object data);
    }

    public abstract class GH_Component : IGH_DataAccess
    {
        protected internal GH_ComponentAttributes m_attributes;
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();
        internal GH_Document document;

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            Params = new GH_ComponentParamServer(this);
            RegisterInputParams(new GH_InputParamManager(Params.Input));
            RegisterOutputParams(new GH_OutputParamManager(Params.Output));
        }

        public string Name { get; }
        public GH_ComponentParamServer Params { get; }
        public abstract Guid ComponentGuid { get; }
        protected virtual Bitmap Icon => null;
        public Bitmap Icon_24x24 => Icon;

        public GH_ComponentAttributes Attributes
        {
            get
            {
                if (m_attributes == null) CreateAttributes();
                return m_attributes;
            }
        }

        public virtual void CreateAttributes() => m_attributes = new GH_ComponentAttributes(this);

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        /// <summary>Has the document this component is in run a new solution; nothing while it is in none.</summary>
        public void ExpireSolution(bool recompute)
        {
            if (recompute) document?.NewSolution(false);
        }

        /// <summary>Clears the outputs and runtime messages, then solves.</summary>
        public void ComputeData()
        {
            messages.Clear();
            Params.Output.ForEach(p => p.VolatileData = null);
            SolveInstance(this);
        }

        bool IGH_DataAccess.SetData(int paramIndex, object data)
        {
            // Any data is stored here as its text, whatever the param, whereas Grasshopper
            // converts it to the param's own type.
            Params.Output[paramIndex].VolatileData = new GH_String(data?.ToString());
            return true;
        }

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) =>
            messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) =>
            messages.FindAll(m => m.Key == level).ConvertAll(m => m.Value);

        /// <summary>
        /// These store and read nothing here, unlike Grasshopper's GH_Component, which writes its
        /// own state into the archive and reads it back.
        /// </summary>
        public virtual bool Write(GH_IWriter writer) => true;
        public virtual bool Read(GH_IReader reader) => true;
    }

    /// <summary>The placed components; a solution runs each of them, then tells the canvas.</summary>
    public class GH_Document
    {
        public List<GH_Component> Objects { get; } = new List<GH_Component>();

        public event EventHandler SolutionEnd;

        public void AddObject(GH_Component obj, bool update)
        {
            Objects.Add(obj);
            obj.document = this;
            if (update) NewSolution(false);
        }

        public void NewSolution(bool expireAllObjects)
        {
            // expireAllObjects is ignored and every object is recomputed here, whereas Grasshopper
            // recomputes only expired objects unless that flag is set.
            Objects.ForEach(o => o.ComputeData());
            SolutionEnd?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Grasshopper.Kernel.Types
{
    /// <summary>A text value as a text param holds it.</summary>
    public class GH_String
    {
        public GH_String(string value) { Value = value; }
        public string Value { get; }
        public override string ToString() => Value;
    }
}
