/*
 * Defines Grasshopper components that pack user inputs into string-keyed dictionaries wrapped in
 * DictionaryGoo, plus one component that sends those dictionaries off for computation. The
 * Project, Single and Solid settings components and the hidden Boundary component each read their
 * inputs by index and store them under fixed keys. The Field component turns points and values
 * into a field dictionary and previews it as text dots. Computation gathers the project, single
 * and solid dictionaries into _inputData. It runs Helpers.execute_command for "compute" or "bake",
 * from its buttons or from a rising edge on its Trigger input. On every solve it republishes
 * whatever _outputData holds under the keys it knows.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Eto.Forms;
using Rhino.UI;
using System.Windows.Forms;

namespace velviRix
{
    /// <summary>
    /// Packs envelope meshes, field lists, reduction and colour mode into one dictionary. That
    /// dictionary goes into the Single input of Computation.
    /// </summary>
    public class SingleSurfaceSettings : GH_Component
    {
        public override GH_Exposure Exposure => GH_Exposure.primary;
        /// <summary>
        /// The arguments are name, nickname, description, category and subcategory; the subcategory
        /// string keeps its leading space as written.
        /// </summary>
        public SingleSurfaceSettings()
          : base("sphe_Single", "Single",
                 "Single Surface Configuration *required*",
                 "Brirelio"," Project")
        { }

        /// <summary>
        /// SolveInstance reads these inputs by position (0 env, 1 dfe, 2 density, 3 surface bias, 4
        /// cavity, 5 reduction, 6 colorize), so inserting or reordering parameters here shifts
        /// every index there.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Env Mesh", "env", "*required*\r\n" +
                "\t\tEnvelope / env: bounding geometry inside of which Brirelio Geometry is created. Must be a closed mesh. Only one Envelope is allowed, but it is possible to use several disjoint, closed meshes merged into one.", GH_ParamAccess.item);
            pManager.AddMeshParameter("Dfenv Mesh", "dfe",
                "Density Field Envelope / dfenv: Bounding geometry for the Density Field, which is created by brirelio’s algorithm.\r\n" +
                "\t\tExample: If you want to create a brirelio torus, with surface conformity on the outer regions, but not in the hole, then use the «convex hull» of the torus as dfenv. This will create a density field reaching across the hole, thus inhibiting surface conformity there.",
                GH_ParamAccess.item);
            // Optional applies to the parameter just added, found as the last one by ParamCount -
            // 1; the same idiom follows each optional input below.
            pManager[pManager.ParamCount - 1].Optional = true;
            // The density field is read as a whole data tree, so fields coming from several
            // sources or branches are all collected before flattening.
            pManager.AddScriptVariableParameter("Density Field", "d/",
                "*required*\r\n" +
                "\t\tDensity field (volume fraction %) (output of a «sphe_Field» component)\r\n" +
                "\t\tRecommended values ('Density Stops'): 1.4 , 2 , 2.8 , 4 , 5.6 , 8 , 11 , 16 , 22 , 32 , 45\r\n\r\n",
                GH_ParamAccess.list);
            pManager.AddScriptVariableParameter("Surface Bias Field", "SB",
                "Surface Bias field (output of a «sphe_Field» component).\r\n" +
                "\t\tRelative surface position, range -1 .. 1, default 0", GH_ParamAccess.list);
            pManager[pManager.ParamCount - 1].Optional = true;
            pManager.AddScriptVariableParameter("Cavity", "cvty", "Output from «sphe_Cavity» component (Custom Dictionary)", GH_ParamAccess.list);
            pManager[pManager.ParamCount - 1].Optional = true;
            // The registered default of 50 is what SolveInstance receives when nothing is
            // connected.
            pManager.AddNumberParameter("Mesh Reduction", "rdct", "Downsample Output mesh by %, default 0.\r\n\t\tExample: 33 will reduce mesh to 67% of its size.", GH_ParamAccess.item, 50.0);
            pManager[pManager.ParamCount - 1].Optional = true;
            string description = "Colorize the output mesh based on selected quantities (vertex colors):\r\n" +
                "\t\t0: None (default) , 1: Mean Curvature , 2: Overhangs , 3: Density , 4: Surface Bias , 5: Thickness";
            pManager.AddIntegerParameter("Colorize", "col", description, GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("sin", "sin", "Connect to «sphe_Compute» component (Custom Dictionary)", GH_ParamAccess.item);
        }

        Mesh OutputMesh = new Mesh();
        List<string> OutputStats = new List<string>();

        Dictionary<string,object> _inputData = new Dictionary<string,object>();
        Dictionary<string,object> _outputData = new Dictionary<string,object>();

        /// <summary>
        /// Fills a fresh dictionary on each solve. Its keys are reduction, env, dfenv, density,
        /// surface_bias, cavities and color. It stops with an error, and sets no output, when env
        /// or the density tree is missing.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var _dict = new Dictionary<string, object>();
            double reduction = 0;
            // Reduction is read before the env check, so it is computed even on solves that end
            // early with an error.
            DA.GetData(5, ref reduction);
            _dict["reduction"] = reduction;
            Mesh geo = new Mesh();
            // GetData leaves geo unchanged and returns false when nothing usable arrives, which is
            // what drives the required-input error.
            if (!DA.GetData(0, ref geo))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Envelope mesh (env) input is required.");
                return;
            }
            else
            {
                _dict["env"] = geo;
            }
            // The same geo variable is reused on purpose. If dfe is not connected, GetData leaves
            // it untouched and dfenv ends up holding the env mesh itself.
            DA.GetData(1, ref geo);
            _dict["dfenv"] = geo;
            List<DictionaryGoo> list;

            Grasshopper.Kernel.Data.GH_Structure<IGH_Goo> data;
            DA.GetDataTree(2, out data);
            // An empty tree means no density field at all; the check runs before flattening so the
            // error message is raised instead of storing an empty list.
            if (data.IsEmpty)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Density Field (d/) input is required.");
                return;
            }
            else
            {
                list = Helpers.flatten_tree(data);
                _dict["density"] = list;
            }

            // The surface bias and cavity trees are optional, so they are flattened and stored
            // without any emptiness check.
            DA.GetDataTree(3, out data);
            list = Helpers.flatten_tree(data);
            _dict["surface_bias"] = list;

            DA.GetDataTree(4, out data);
            list = Helpers.flatten_tree(data);
            _dict["cavities"] = list;

            int col = 0;
            DA.GetData(6, ref col);
            _dict["color"] = col;
            // Only the dictionary is output; nothing else from this solve is kept on the
            // component.
            DA.SetData(0, new DictionaryGoo(_dict));
        }


        protected override System.Drawing.Bitmap Icon => Helpers.namedBitmap("gha_single_settings");
        /// <summary>
        /// Grasshopper files identify components by this GUID, so it must not change or saved
        /// definitions will no longer find the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("1cfebfed-5459-4018-aba3-5cf8f2003d81");
    }

    /// <summary>
    /// Packs the optional solid-surface inputs into a dictionary for the Solid input of
    /// Computation; unlike the Single component it never raises errors.
    /// </summary>
    public class SolidSettings : GH_Component
    {
        //Add the Solid Settings component.
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public SolidSettings()
          : base("sphe_Solid", "Solid",
                 "Solid Surface Configuration",
                 "Brirelio", " Project")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddScriptVariableParameter("Thickness Field", "TH",
                "Thickness field (output of a «sphe_Field» component).",
                GH_ParamAccess.list);
            pManager[pManager.ParamCount - 1].Optional = true;
            pManager.AddScriptVariableParameter("Boundary", "bdry", "Output from «sphe_Boundary» component (Custom Dictionary)", GH_ParamAccess.list);
            pManager[pManager.ParamCount - 1].Optional = true;
            pManager.AddScriptVariableParameter("Detail", "dtl", "Output from «sphe_Detail» component (Custom Dictionary)", GH_ParamAccess.list);
            pManager[pManager.ParamCount - 1].Optional = true;
            // The default here is 60, and SolveInstance stores whatever number arrives without
            // range checks.
            pManager.AddNumberParameter("Mesh Reduction", "rdct", "Downsample Output Mesh by Percentage.\r\n" +
                "\t\tExample: 33 will reduce Mesh to 67% of its size.", GH_ParamAccess.item, 60);
            pManager[pManager.ParamCount - 1].Optional = true;
            string description = "Color scheme to be applied to output mesh (vertex colors):\r\n" +
                "\t\t0: None (default) , 1: Lesta , 2: Hzrd , 3: Tech , 4: Gray , 5: Heat , 6: Funk , 7: XRay , 8: RGB , 9: Build Supports";
            pManager.AddIntegerParameter("Color Scheme", "col", description, GH_ParamAccess.item, 0);
            // The z Factor is the last input, index 5, and is stored under z_thickness_factor.
            pManager.AddNumberParameter("z Factor", "z_th", "z_thickness_scaling", GH_ParamAccess.item, 1.0);
            pManager[pManager.ParamCount - 1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Solid", "sol", "Connect to «sphe_Compute» component (Custom Dictionary)", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads inputs strictly by index (0 thickness, 1 boundary, 2 detail, 3 reduction, 4
        /// colour, 5 z factor) and stores them under fixed keys.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var _dict = new Dictionary<string, object>();
            List<DictionaryGoo> list;

            Grasshopper.Kernel.Data.GH_Structure<IGH_Goo> data;
            DA.GetDataTree(0, out data);
            list = Helpers.flatten_tree(data);
            _dict["thickness"] = list;

            DA.GetDataTree(1, out data);
            list = Helpers.flatten_tree(data);
            _dict["boundaries"] = list;

            DA.GetDataTree(2, out data);
            list = Helpers.flatten_tree(data);
            _dict["details"] = list;

            double reduction = 0;
            DA.GetData(3, ref reduction);
            _dict["reduction"] = reduction;

            int col = 0;
            DA.GetData(4, ref col);
            _dict["color"] = col;

            // The reduction variable is reused for the z factor; because this input is optional
            // with a default of 1.0, the stored value is that factor rather than the earlier
            // reduction.
            DA.GetData(5, ref reduction);
            _dict["z_thickness_factor"] = reduction;

            DA.SetData(0, new DictionaryGoo(_dict));
        }


        protected override System.Drawing.Bitmap Icon => Helpers.namedBitmap("gha_solid_settings");
        /// <summary>
        /// Must stay stable for saved Grasshopper definitions to keep resolving this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("3e31f17c-b801-4df8-83f5-33fa582db3ff");
    }

    /// <summary>
    /// Packs project-wide numbers and baking layer names into the dictionary required by
    /// Computation's Project input.
    /// </summary>
    public class ProjectSettings : GH_Component
    {
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public ProjectSettings()
          : base("sphe_Project", "Project",
                 "Project Configuration *required*",
                 "Brirelio", " Project")
        { }

        /// <summary>
        /// Every input here has a registered default, so SolveInstance always receives a value for
        /// each index.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Density Ref Thckn", "DRT", "*required*\r\n" +
                "\t\tDensity Reference Thickness / DRT: The default thickness with which a Solid Surface is computed if no Thickness field is given.",
                GH_ParamAccess.item, 0.4);
            pManager.AddIntegerParameter("Random Seed", "rnd", "Seed for pseudo-random distribution", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Max Time", "max_t", "Max time allowed for computation on brirelio’s servers [minutes]\r\n" +
                "\t\tDefault: 60\r\n", GH_ParamAccess.item, 60);
            pManager.AddTextParameter("Naming", "name", "parent layer name for baking", GH_ParamAccess.item, "project_name");
            pManager.AddTextParameter("PartName", "part", "sub layer name for baking", GH_ParamAccess.item, "part_name");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Project", "proj", "Connect to «sphe_Compute» component (Custom Dictionary)", GH_ParamAccess.item);
        }

        /// <summary>
        /// Inputs are read out of registration order (index 2 before 1), which is harmless because
        /// each value goes to its own key: drt, max_time, random_seed, name, part.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var _dict = new Dictionary<string, object>();
            double double_data = 0;
            DA.GetData(0, ref double_data);
            _dict["drt"] = double_data; // drt

            int int_data = 0;
            DA.GetData(2, ref int_data);
            _dict["max_time"] = int_data; // max_time

            int seed_data = 0;
            DA.GetData(1, ref seed_data);
            _dict["random_seed"] = seed_data; // random_seed

            string string_data = "";
            DA.GetData(3, ref string_data);
            _dict["name"] = string_data; // name

            // string_data is reused for the part name; with the part input's default of part_name,
            // the name value is overwritten rather than carried over.
            DA.GetData(4, ref string_data);
            _dict["part"] = string_data; // part

            DA.SetData(0, new DictionaryGoo(_dict));
        }


        protected override System.Drawing.Bitmap Icon => Helpers.namedBitmap("gha_project_settings");
        public override Guid ComponentGuid => new Guid("d82fd0c3-087f-4b22-b0f3-4c6f827ab896");
    }


    /// <summary>
    /// Holds the input dictionary and the output dictionary used by the external compute and bake
    /// commands. Its canvas buttons run those commands, and every solve publishes the results.
    /// </summary>
    public class Computation : GH_Component
    {
        /// <summary>
        /// Tertiary places this component in the third group of its ribbon panel, after the
        /// settings and field components.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public Computation()
          : base("sphe_Compute", "Compute",
                 "Compute Brirelio Geometry *required*",
                 "Brirelio", " Project")
        {
        }

        /// <summary>
        /// Replaces the default canvas attributes with a two-button UI whose Compute and Bake
        /// buttons call the methods of the same names; final_callback later depends on this type.
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new CustomUI.ButtonUIAttributes2(this, "Compute", "Bake", Compute, Bake);
        }



        /// <summary>
        /// Re-solves the component so SolveInstance republishes whatever is in _outputData, then shows
        /// progress text as a remark, which the re-solve would otherwise clear.
        /// </summary>
        public void info_callback(string what)
        {
            ExpireSolution(true);
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, what);
        }

        /// <summary>
        /// Re-solves so the finished results are shown, then tells the button attributes to stop
        /// their running state. The cast requires m_attributes to still be the ButtonUIAttributes2
        /// created in CreateAttributes.
        /// </summary>
        public void final_callback(string what)
        {
            ExpireSolution(true);
            ((CustomUI.ButtonUIAttributes2)m_attributes).stop_action();
        }



        public void Click(int which)
        {
        }


        Mesh OutputMesh = new Mesh();
        List<string> OutputStats = new List<string>();

        Dictionary<string,object> _inputData = new Dictionary<string,object>();
        Dictionary<string,object> _outputData = new Dictionary<string,object>();

        /// <summary>
        /// Clears old remarks and errors, and stores fresh callbacks so progress and completion can
        /// re-solve this component. It then hands both dictionaries to Helpers.execute_command
        /// under the "compute" command name.
        /// </summary>
        public void Compute()
        {
            ClearRuntimeMessages();
            // The delegates are rewritten on every call, so _inputData always carries callbacks
            // bound to this component instance.
            _inputData["info_callback"] = new Action<string>(info_callback);
            _inputData["final_callback"] = new Action<string>(final_callback);

            Helpers.execute_command("compute",
                _inputData, _outputData);
        }

        /// <summary>
        /// Sets the blocking flag in _inputData before delegating to Compute; SolveInstance sets it
        /// back to false on the next solve, so the flag lasts only for this call.
        /// </summary>
        public void BlockingCompute()
        {
            _inputData["blocking"] = true;
            Compute();
        }

        /// <summary>
        /// Same sequence as Compute but with the "bake" command name, sharing the same _inputData
        /// and _outputData.
        /// </summary>
        public void Bake()
        {
            ClearRuntimeMessages();
            _inputData["info_callback"] = new Action<string>(info_callback);
            _inputData["final_callback"] = new Action<string>(final_callback);
            Helpers.execute_command("bake",
                _inputData, _outputData);
        }

        /// <summary>
        /// Indices matter here too: 0 project, 1 single, 2 solid, 3 outputs text, 4 trigger;
        /// SolveInstance reads them by these numbers.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Project", "proj", "Output from «sphe_Project» component (Custom Dictionary)", GH_ParamAccess.item);
            pManager.AddGenericParameter("Single", "sin", "Output from «sphe_Single Surface» component (Custom Dictionary)", GH_ParamAccess.item);
            pManager.AddGenericParameter("Solid", "sol", "Output from «sphe_Solid Surface» component (Custom Dictionary)", GH_ParamAccess.item);
            pManager.AddTextParameter("Outputs", "outs", "what output should be calculated, arbitrary text with (0=Single, 1=Solid, 2=Labyrinths, 3=Halfspaces), default is '0'", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Trigger", "trig", "flank-triggering blocking compute instead of non-blocking compute button", GH_ParamAccess.item);
            // Only the Project and Single inputs stay required; solid settings, output selection
            // and trigger may be left unconnected.
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Message", "Msg", "Brirelio Engine Console Output", GH_ParamAccess.item);
            pManager.AddMeshParameter("Single Mesh", "msin", "Single Surface: sheet geometry without thickness", GH_ParamAccess.item);
            pManager.AddMeshParameter("Solid Mesh", "msol", "Solid Surface: printable solid geometry", GH_ParamAccess.item);
            pManager.AddMeshParameter("Halfspaces", "mhal", "Halfspaces", GH_ParamAccess.item);
            pManager.AddMeshParameter("Labyrinth", "mlab", "Labyrinths", GH_ParamAccess.list);
        }

        /// <summary>
        /// Starts as true so that a Trigger already true on the first solve does not count as a
        /// rising edge.
        /// </summary>
        bool Prev = true;
        /// <summary>
        /// Reports true only on a false-to-true change between calls and records x for the next
        /// one. Inputs false, true, true, false, true give false, true, false, false, true.
        /// </summary>
        bool is_triggering(bool x)
        {
            bool output = false;
            if(Prev == false)
            {
                if(x == true)
                {
                    output = true;
                }
            }
            Prev = x;
            return output;
        }

        /// <summary>
        /// Refreshes _inputData from the inputs on each solve and runs a blocking compute on a
        /// trigger edge. It then copies any results found in _outputData to the outputs and runtime
        /// messages.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DictionaryGoo _dict = new DictionaryGoo(new Dictionary<string, object>{});
            if (!DA.GetData(0, ref _dict)) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Project Settings is required");
                return;
            }
            // Blocking is reset to false on every solve, so a button-started Compute afterwards
            // runs non-blocking unless a trigger edge sets it again.
            _inputData["blocking"] = false;
            _inputData["project_info"] = _dict;

            // A new empty dictionary is created before each read, so a failed read never stores
            // the previous input's dictionary under the next key.
            _dict = new DictionaryGoo(new Dictionary<string, object> {});
            if (!DA.GetData(1, ref _dict)){
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Single Settings is required");
                return;
            }
            _inputData["single_info"] = _dict;


            // Solid settings are optional; if none are connected, solid_info holds an empty
            // dictionary rather than being absent.
            _dict = new DictionaryGoo(new Dictionary<string, object> {});
            DA.GetData(2, ref _dict);
            _inputData["solid_info"] = _dict;

            // When outs is unconnected, GetData leaves this initial "0" in place.
            string outputs = "0";
            DA.GetData(3, ref outputs);

            _inputData["outputs"] = outputs;

            bool triggered = false;
            DA.GetData(4, ref triggered);
            // The edge check runs after all inputs are stored, so the blocking compute sees this
            // solve's settings.
            if (is_triggering(triggered))
            {
                BlockingCompute();
            }

            // Each output is set only when its key exists, so outputs stay empty until a command
            // has filled _outputData, and the results persist across solves.
            if (_outputData.ContainsKey("output")){
                DA.SetData(0, _outputData["output"]);
            }
            if (_outputData.ContainsKey("error")){
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, _outputData["error"].ToString());
            }
            if (_outputData.ContainsKey("warning")){
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, _outputData["warning"].ToString());
            }
            if (_outputData.ContainsKey("single")){
                DA.SetData(1, _outputData["single"]);
            }
            if (_outputData.ContainsKey("solid")){
                DA.SetData(2, _outputData["solid"]);
            }
            if (_outputData.ContainsKey("halfspace_front")){
                DA.SetData(3, _outputData["halfspace_front"]);
            }
            if (_outputData.ContainsKey("labyrinth_front")){
                DA.SetData(4, _outputData["labyrinth_front"]);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Helpers.namedBitmap("gha_compute");
            }
        }
        public override Guid ComponentGuid => new Guid("210347da-952f-4403-aa19-45c7f8a02f23");
    }

    /// <summary>
    /// Builds a field dictionary of points and per-point values, and draws each value as a text dot
    /// at its point in the viewport.
    /// </summary>
    public class BrirelioField : GH_Component
    {
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        public BrirelioField()
          : base("sphe_Field", "Field",
                 "Generates a Brirelio Field from points and values. Required for Density Field, optional for Thickness and Surface Bias Fields.",
                 "Brirelio", " Project")
        { }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "p", "Point / list of points", GH_ParamAccess.list);
            pManager.AddNumberParameter("Value", "v", "Field value at point or all points in list of points / list of values, length equal to list of points", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Field", "F", "Connect to «sphe_Single» component (Density field, Surface Bias field inlets) or  «sphe_Solid» component (Thickness field inlet). (Dictionary)", GH_ParamAccess.item);
        }

        /// <summary>
        /// Stores "values" and "points" as typed lists, List&lt;double&gt; and List&lt;Point3d&gt;,
        /// which is exactly what DrawViewportWires casts back to when previewing.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Dictionary<string, object> ret_val = new Dictionary<string, object> { };
            List<double> nums = new List<double>();
            // Values are read before points; only their counts interact, through the size check
            // below.
            DA.GetDataList(1, nums);
            List<Point3d> pts = new List<Point3d>();
            DA.GetDataList(0, pts);
            // Values must either match the points one-to-one or be a single value. For example 3
            // points with 1 value becomes [v, v, v]; 3 points with 2 or no values throws.
            if (nums.Count != 1 && nums.Count != pts.Count)
            {
                throw new Exception("Eiter values has to have same size as points or it has only one value");
            }
            // With no points, nothing is expanded and the lists are stored as they are.
            if (nums.Count == 1 && pts.Count > 1)
            {
                // One value with several points becomes one copy per point, keeping both lists
                // equal in length for the preview loop.
                nums = Enumerable.Repeat(nums[0], pts.Count).ToList();
            }
            ret_val.Add("values", nums);
            ret_val.Add("points", pts);
            DA.SetData(0, new DictionaryGoo(ret_val));
        }

        /// <summary>
        /// Draws after the base wires and reads the component's current output data, not the
        /// inputs. A 1.333 value is shown as "1.33", a 3.0 value as "3".
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            // With no output yet, for example after the size check has thrown, there is nothing to
            // draw.
            if (Params.Output[0].VolatileDataCount == 0)
            {
                return;
            }
            // AllData(true) skips null items, so each x is a real item produced by SolveInstance.
            foreach (var x in Params.Output[0].VolatileData.AllData(true))
            {
                // A direct cast, relying on SolveInstance only ever outputting DictionaryGoo.
                DictionaryGoo dict = (DictionaryGoo)x;

                object points_o;
                object values_o;
                if (dict.Value.TryGetValue("points", out points_o) &&
                    dict.Value.TryGetValue("values", out values_o))
                {
                    // Entries of the wrong type are skipped rather than drawn, so a malformed
                    // dictionary cannot stop the preview of the other items.
                    List<Point3d> pts = points_o as List<Point3d>;
                    if (pts == null)
                    {
                        continue;
                    }
                    List<double> nums = values_o as List<double>;
                    if (nums == null)
                    {
                        continue;
                    }
                    // Indexing nums by the point index relies on SolveInstance having made the two
                    // lists the same length.
                    for (int i = 0; i < pts.Count; i++)
                    {
                        args.Display.DrawDot(pts[i], nums[i].ToString("0.##"));
                    }
                }
            }
        }
        protected override System.Drawing.Bitmap Icon => Helpers.namedBitmap("gha_create_field");
        public override Guid ComponentGuid => new Guid("5ab14dc7-9506-48b6-ab9c-f70c6c3892c1");
    }

    /// <summary>
    /// The earlier boundary component is marked obsolete and given hidden exposure, which keeps it
    /// out of the toolbar. Saved definitions that use it still load through its GUID.
    /// </summary>
    [Obsolete("Use the new version of this component.")]
    public class BrirelioBoundaryOld : GH_Component
    {
        /// <summary>
        /// Hidden exposure keeps the component out of the ribbon while leaving it loadable.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public BrirelioBoundaryOld()
          : base("sphe_Boundary", "Boundary",
                 "Boundaries create fully or partially closed regions, with smooth, configurable blends between the Boundary and the Solid Surface.\r\n" +
                 "Example: 'hull'= 1.5mm, 'front'= False, 'back'= True will create capped volcanoes.",
                 "Brirelio", "Modifier")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "msh", "Specifies boundary geometry. Can be an open or closed mesh, and it’s possible to simultaneously use several boundary geometries. Create several instances of 'sphe_Boundary' for different parametrizations.", GH_ParamAccess.item);
            // Front/back is taken as free text (default "10") and stored unparsed under
            // front_back.
            pManager.AddTextParameter("Front/Back", "f | b", "apply blending and hull closure to either 1=back 0=front 10=both", GH_ParamAccess.item, "10");
            pManager.AddNumberParameter("Hull Thckn", "hull", "Thickness of Boundary in [mm]. If set to 0, only blended thickening will occur.\r\n" +
                "\t\tWhen Boundary is an open mesh: 'hull'* 0.5 added to normal negative side.", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Target Width", "target", "Thickness [mm] of Solid Surface at Boundary, if both 'front' and 'back' are set to True. With a Boundary applied to only one side, the Solid Surface Thickness at the Boundary will be ('width' + thickness) * 0.5.", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Blend Dist", "dist", "Distance [mm] to blend into «width» / Target Thickness.", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Blend Expnt", "exp", "Exponent controls tightness of blend curve.\r\n" +
                "\t\t0.125: very tight , 0.25: tight , 0.5 normal (default) , 1: straight (45°)", GH_ParamAccess.item, 0.5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Boundary", "bdry", "Connect to «sphe_Solid» component (Custom Dictionary)", GH_ParamAccess.item);
        }

        /// <summary>
        /// Stores each input under its own key. The mesh is read last, and an empty Mesh is kept
        /// when none arrives. No values are validated.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var _dict = new Dictionary<string, object>();
            string ans_string = "";
            DA.GetData(1, ref ans_string);
            _dict.Add("front_back", ans_string);

            // One double variable is reused for the four numeric inputs; each has a registered
            // default, so each key receives its own input's value.
            double ans_double = 0;
            DA.GetData(2, ref ans_double);
            _dict.Add("hull_thickness", ans_double);

            DA.GetData(3, ref ans_double);
            _dict.Add("target_thickness", ans_double);

            DA.GetData(4, ref ans_double);
            _dict.Add("blend_distance", ans_double);

            DA.GetData(5, ref ans_double);
            _dict.Add("blend_exponent", ans_double);

            Mesh ans_mesh = new Mesh();
            DA.GetData(0, ref ans_mesh);
            _dict.Add("mesh", ans_mesh);

            DA.SetData(0, new DictionaryGoo(_dict));
        }

        protected override System.Drawing.Bitmap Icon => Helpers.namedBitmap("gha_boundary");

        /// <summary>
        /// Kept unchanged so definitions saved with the old boundary component still resolve to
        /// this class.
        /// </summary>
        public override Guid ComponentGuid => new Guid("6797a903-4347-4190-b7b5-6138ea7a7224");
    }
}
