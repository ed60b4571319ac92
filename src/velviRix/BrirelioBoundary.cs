/*
 * Grasshopper component that gathers one boundary mesh and its blending settings into a
 * string-keyed dictionary and emits it wrapped in DictionaryGoo. SolveInstance reads each input by
 * its registration index and stores it under a fixed snake_case key, then sets output 0. Nothing
 * is computed here, so whatever consumes the dictionary must use the same key names. A new
 * dictionary is built on every solve, so no state carries over between runs.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Runtime.InteropServices;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using System.Drawing;
using System.Dynamic;

namespace velviRix
{
  public class BrirelioBoundary : GH_Component
  {
    public BrirelioBoundary() : base ("sphe_Boundary", "Boundary",
"Boundaries create fully or partially closed regions, with smooth, configurable blends between the Boundary and the Solid Surface.\r\nExample: 'hull'= 1.5, 'front'= False, 'back'= True will create capped volcanoes.", "Brirelio", "Modifier")
    {}

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddMeshParameter("Mesh", "msh", "Specifies boundary geometry. Can be an open or closed mesh, and it’s possible to simultaneously use several boundary geometries. Create several instances of 'sphe_Boundary' for different parametrizations.", GH_ParamAccess.item);
      // Front/back arrives as text; its code string, such as the default "10", is stored unparsed
      // under "front_back".
      pManager.AddTextParameter("Front/Back", "f | b", "apply blending and hull closure to either 0=back 1=front 10=both", GH_ParamAccess.item, "10");
      pManager.AddNumberParameter("Hull Thckn", "hull", "Thickness of Boundary. If set to 0, only blended thickening will occur. Its unit matches the length unit set in your Grasshopper model.\r\n\t\tWhen Boundary is an open mesh: 'hull'* 0.5 added to normal negative side.", GH_ParamAccess.item, 0);
      pManager.AddNumberParameter("Target Width", "target", "Thickness of Solid Surface at Boundary, if both 'front' and 'back' are set to True. Its unit matches the length unit set in your Grasshopper model. With a Boundary applied to only one side, the Solid Surface Thickness at the Boundary will be ('target width' + thickness) * 0.5.", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Blend Dist", "dist", "Distance to blend into «width» / Target Thickness. Its unit matches the length unit set in your Grasshopper model.", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Blend Expnt", "exp", "Exponent controls tightness of blend curve.\r\n\t\t0.125: very tight , 0.25: tight , 0.5 normal (default) , 1: straight (45°)", GH_ParamAccess.item, 0.5);
      pManager.AddBooleanParameter("Hull Nkd", "hne", "Handle naked edges", GH_ParamAccess.item, false);
      pManager.AddBooleanParameter("Hull neg norm", "hno", "negative_normal_only", GH_ParamAccess.item, true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        pManager.AddGenericParameter("Boundary", "bdry", "Connect to «sphe_Solid» component (Custom Dictionary)", GH_ParamAccess.item);
    }
    
    protected override void SolveInstance(IGH_DataAccess DA)
    {
            Dictionary<string, object> state = new Dictionary<string, object>();
            string front_back = "";
            // Indices follow the registration order above: 0 is the mesh, 1 is front/back, 2 to 5
            // are the numbers, and 6 and 7 are the booleans.
            DA.GetData(1, ref front_back);
            state.Add("front_back", front_back);

            // One local serves all four numeric reads. Add boxes the double it holds at that
            // moment, so each entry keeps the value read just before it.
            double value = 0;
            DA.GetData(2, ref value);
            state.Add("hull_thickness", value);
            DA.GetData(3, ref value);
            state.Add("target_thickness", value);
            DA.GetData(4, ref value);
            state.Add("blend_distance", value);
            DA.GetData(5, ref value);
            state.Add("blend_exponent", value);

            bool boolean = true;
            DA.GetData(6, ref boolean);
            state.Add("hull_handle_naked_edges", boolean);
            DA.GetData(7, ref boolean);
            state.Add("hull_normal_negative_only", boolean);

            // The mesh is read last. The local starts as an empty Mesh and the GetData result
            // isn't tested, so the entry holds whatever the call leaves in the local.
            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);
            state.Add("mesh", mesh);


            DA.SetData(0, new DictionaryGoo(state));
    }

    /// <summary>
    /// This is expression-bodied, so the bitmap is loaded again on every access to Icon.
    /// </summary>
    protected override Bitmap Icon => Helpers.namedBitmap("gha_boundary");

    /// <summary>
    /// Grasshopper identifies the component in saved files by this id, so changing it breaks
    /// existing definitions.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("4597a903-4347-4190-b7b5-6138ea7a7224"); }
    }
  }
}
