/*
 * Packs a list of points and a list of vectors into one string-keyed dictionary, wrapped in a
 * DictionaryGoo, as a single output item. SolveInstance reads both lists, checks their counts,
 * spreads a lone vector over every point and stores the lists under "points" and "values".
 * DrawViewportWires reads those same keys back from the output's data and labels each point with
 * its vector, so both methods depend on the key names and list types staying in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace velviRix
{
    public class BrirelioVectorField : GH_Component
    {
        public BrirelioVectorField() : base("sphe_VectorField", "VectorField", "Generates a Brirelio Vector Field from points and vectors. Required for flow_direction and ter_vector", "Brirelio", " Project") { }

  
        public override GH_Exposure Exposure { get => GH_Exposure.secondary; }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input index 0; SolveInstance reads it by this index with GetDataList.
            pManager.AddPointParameter("Point", "p", "Point / list of points", GH_ParamAccess.list);
            pManager.AddVectorParameter("Vector", "v", "Field value at point or all points in list of points / list of values, length equal to list of points", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Item access, so each solve emits exactly one dictionary holding both whole lists.
            pManager.AddGenericParameter("Field", "F", "Connect to «sphe_Single» component (flow_direction, scatter_vector field inlets) (Dictionary)", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();

            List<Vector3d> valueList = new List<Vector3d>();
            // Values are read before points, but their order is not checked here.
            DA.GetDataList(1, valueList);
            List<Point3d> pointList = new List<Point3d>();
            DA.GetDataList(0, pointList);
            // Only a single value may differ in count from the points; any other mismatch, points
            // without values included, aborts the solve with an exception instead of producing a
            // partial field.
            if (valueList.Count != 1 && valueList.Count != pointList.Count)
            {
                throw (new Exception("Eiter values has to have same size as points or it has only one value"));
            }
            // Broadcasts the lone vector, e.g. one vector and four points gives four copies of
            // that vector, so the lists pair up one to one.
            if (valueList.Count == 1 && pointList.Count > 1)
            {
                valueList = Enumerable.Repeat(valueList[0], pointList.Count).ToList();
            }

            // These keys and list types must match what DrawViewportWires looks up and casts.
            dict.Add("values", valueList);
            dict.Add("points", pointList);
            DA.SetData(0, new DictionaryGoo(dict));
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            // Nothing has been solved yet, or the solve threw, so there is no dictionary to draw.
            if (Params.Output[0].VolatileDataCount == 0)
            {
                return;
            }
            // The foreach cast assumes every non-null output item is a DictionaryGoo.
            foreach (DictionaryGoo dict in Params.Output[0].VolatileData.AllData(true))
            {
                object pointsListObject;
                object valuesListObject;
                if (dict.Value.TryGetValue("points", out pointsListObject) && dict.Value.TryGetValue("values", out valuesListObject))
                {
                    // An "as" cast gives null on a type mismatch, so an entry of the wrong type is
                    // skipped silently.
                    var pointsList = pointsListObject as List<Point3d>;
                    if (pointsList != null)
                    {
                        var valuesList = valuesListObject as List<Vector3d>;
                        if (valuesList != null)
                        {
                            for (var i = 0; i < pointsList.Count; i++)
                            {
                                // Indexes both lists by point position; SolveInstance keeps them
                                // the same length except for one value with no points, so this
                                // loop assumes that pairing holds.
                                args.Display.DrawDot(pointsList[i], valuesList[i].ToString());
                            }
                        }
                    }
                }
            }
        }

        protected override System.Drawing.Bitmap Icon => Helpers.namedBitmap("gha_create_vector_field");

        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions, so it must stay
        /// unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("189beebb-65bb-4979-8436-84772c38a3d8");
    }
}
