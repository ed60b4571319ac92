/*
 * Grasshopper component that collects a detail mesh, a union-or-subtract flag and blend settings
 * into a dictionary wrapped in DictionaryGoo. It reads the flag and the numbers first, then the
 * mesh. When no mesh arrives, it raises an error and returns without setting output, so downstream
 * components get nothing for that solve. The keys are subtract, target_thickness, blend_distance,
 * blend_exponent and mesh.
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
  public class BrirelioDetail : GH_Component
  {
    public BrirelioDetail() : base ("sphe_Detail", "Detail",
"Additional geometry that is included in Solid Surface output (Boolean union / subtraction).", "Brirelio", "Modifier")
    {}

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
            pManager.AddMeshParameter("Mesh", "msh", "Specifies detail geometry, must be a closed mesh. It is possible to simultaneously use several Detail geometries, create several instances of «sphe_Detail» for different parametrizations.", GH_ParamAccess.item);
            // The default false means union. The value is stored under the key "subtract", so true
            // means subtract.
            pManager.AddBooleanParameter("Mode", "mode", "Boolean Mode for Detail inclusion, computed after the addition of Boundaries: 'False' performs a Boolean Union of the Solid Surface & Boundary and the Detail geometry. 'True' subtracts the Detail form the Solid Surface & Boundary.", GH_ParamAccess.item, false);

            pManager.AddNumberParameter("Target Width", "target", "Thickness of Solid Surface at Boundary, if both 'front' and 'back' are set to True. Its unit matches the length unit set in your Grasshopper model. With a Boundary applied to only one side, the Solid Surface Thickness at the Boundary will be ('target width' + thickness) * 0.5.", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Blend Dist", "dist", "Distance to blend into «width» / Target Thickness. Its unit matches the length unit set in your Grasshopper model.", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Blend Expnt", "exp", "Exponent controls tightness of blend curve.\r\n\t\t0.125: very tight , 0.25: tight , 0.5 normal (default) , 1: straight (45°)", GH_ParamAccess.item, 0.5);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        pManager.AddGenericParameter("Detail", "dtl", "Connect to «sphe_Solid» component (Custom Dictionary)", GH_ParamAccess.item);
    }
    
    protected override void SolveInstance(IGH_DataAccess DA)
    {
             Dictionary<string, object> state = new Dictionary<string, object>();
             bool boolean = false;
             
             DA.GetData(1, ref boolean);
             state.Add("subtract", boolean);

             // One double is reused for the three reads. Each Add stores a boxed copy, so later
             // reads don't change earlier entries.
             double value = 0;
             DA.GetData(2, ref value);
             state.Add("target_thickness", value);
             DA.GetData(3, ref value);
             state.Add("blend_distance", value);
             DA.GetData(4, ref value);
             state.Add("blend_exponent", value);

             Mesh mesh = new Mesh();
             // A failed read stops here, before the mesh is added or any output is set, and the
             // partly filled dictionary is dropped. The code does not check that the mesh is
             // closed.
             if (!DA.GetData(0, ref mesh)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error,"Mesh is required"); return; }

             state.Add("mesh", mesh);

             // Output 0 receives a new goo around this solve's dictionary.
             DA.SetData(0, new DictionaryGoo(state));
    }

    /// <summary>
    /// The bitmap is loaded from the embedded resource on every access.
    /// </summary>
    protected override Bitmap Icon => Helpers.namedBitmap("gha_detail");

    /// <summary>
    /// Saved definitions locate the component by this id, so it must stay constant.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("0cf6f56b-7594-4a4e-bcc8-915cab67c3a5"); }
    }
  }
}
