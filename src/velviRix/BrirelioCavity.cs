/*
 * Grasshopper component that packs a cavity mesh and the side it sits on into a dictionary under
 * the keys "front_space" and "mesh". The dictionary is wrapped in DictionaryGoo for a downstream
 * component. No geometry is processed here, and a fresh dictionary is built on every solve.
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
  public class BrirelioCavity : GH_Component
  {
    public BrirelioCavity() : base ("sphe_Cavity", "Cavity",
"Geometry that acts as a repulsor for brirelio geometry, creating hollowed out or fused regions. A cavity is located in either Front or Back halfspace, or near Envelope, acting on either Front or Back side of the surface.", "Brirelio", "Modifier")
    {}

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
            pManager.AddMeshParameter("Mesh", "msh", "Specifies cavity geometry. Can be an open or closed mesh, and it’s possible to simultaneously use several cavity geometries. Create several instances of «sphe_Cavity» for different parametrizations. Resulting dimensions and location of hollowed out or fused regions are approximate.", GH_ParamAccess.item);
            // Unlike the other inputs in these components, this boolean is registered without a
            // default value.
            pManager.AddBooleanParameter("Front/Back", "f / b", "True: cavity in halfspace on surface front side (in direction of face normals)\r\n\t\tFalse: cavity halfspace on surface back side", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        pManager.AddGenericParameter("Cavity", "cvty", "Connect to «sphe_Single» component (Custom Dictionary)", GH_ParamAccess.item);
    }
    
    protected override void SolveInstance(IGH_DataAccess DA)
    {
            Dictionary<string, object> state = new Dictionary<string, object>();
            // The local starts as false, so if GetData supplies nothing, front_space is stored as
            // false, which selects the back side.
            bool boolean = false;

            DA.GetData(1, ref boolean);
            state.Add("front_space", boolean);

            // The mesh at index 0 is read after the flag, and its GetData result is not checked.
            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);
            state.Add("mesh", mesh);


            DA.SetData(0, new DictionaryGoo(state));
    }

    protected override Bitmap Icon => Helpers.namedBitmap("gha_cavity");

    /// <summary>
    /// Saved definitions identify the component by this fixed id, so keep it unchanged.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("35337006-b6e1-4c4c-ae80-b39125c15f5b"); }
    }
  }
}
