/*
 * A hidden, obsolete Grasshopper component collects project, single, solid and output-selection
 * inputs into _inputData. It passes these, together with two callbacks, to Helpers.execute_command
 * as "compute" or "bake", and separate helpers decode a compressed mesh payload. SolveInstance
 * both refreshes _inputData and publishes whatever results are already in _outputData. A cycle
 * therefore runs as follows: a solve fills the inputs, Compute or Bake is triggered, and the
 * callbacks expire the solution so the next solve reads the new outputs. GetMesh.Get decodes
 * base64, inflates the data, reads floats, ints and bytes in that order, and uses the converters
 * to build vertices, triangle faces and optional vertex colours.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using velviRix;
using System.Drawing;
using CustomUI;
using System.Windows.Forms;
using System.Linq;

namespace velviRix
{
    [Obsolete("Use the new version of this component.")]
    public class ComputationOld : GH_Component
    {
        // Mesh for runtime output
        Mesh OutputMesh = new Mesh();

        // Variable to containing all the outputs from the server
        private List<string> OutputStats = new List<string>();

        // Variabel holding all the data to be send to the server
        private readonly Dictionary<string, object> _inputData = new Dictionary<string, object>();

        // Output data objects from server 
        private readonly Dictionary<string, object> _outputData = new Dictionary<string, object>();

        //Boolean variable to check if everything went well last time the component updated
        private bool Prev = true;

        /// <summary>
        /// Initializes a new instance of the ComputationOld class.
        /// </summary>
        public ComputationOld()
          : base("sphe_Compute", "Compute",
              "Compute Brirelio Geometry *required*",
              "Brirelio", " Project")
        {
        }

        /// <summary>
        /// Hidden exposure keeps the component off the Grasshopper toolbar.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        // Attribute creation
        public override void CreateAttributes()
        {
            // final_callback casts m_attributes back to ButtonUIAttributes2, so the attributes
            // must stay of that type; otherwise the cast yields null and stop_action throws.
            m_attributes = new ButtonUIAttributes2(this, "Compute", "Bake", Compute, Bake);
        }

        // Callback function for INFO from brirelio_server
        public void info_callback(string what)
        {
            // Each info message from the engine re-solves the node, so SolveInstance picks up
            // whatever has landed in _outputData so far, and is then shown as a remark, which the
            // re-solve would otherwise clear.
            this.ExpireSolution(true);
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, what);
        }

        // Finialiize callback
        public void final_callback(string what)
        {
            // The solution is expired first so that the next solve reads the final outputs.
            ExpireSolution(true);
            (m_attributes as ButtonUIAttributes2).stop_action();
        }

        public void Click(int which)
        {
        }

        // Call compute function in brirelio_server
        public void Compute()
        {
            ClearRuntimeMessages();
            // The callbacks travel as Action<string> values in the same dictionary as the input
            // data, which lets the receiver call back into this instance.
            this._inputData["info_callback"] = new Action<string>(info_callback);
            this._inputData["final_callback"] = new Action<string>(final_callback);
            Helpers.execute_command("compute", this._inputData, this._outputData);
        }

        // Call compute function synchronously in brirelio_server
        public void BlockingCompute()
        {
            // The blocking flag stays true only until the next SolveInstance, which resets it to
            // false.
            this._inputData["blocking"] = true;
            Compute();
        }

        public void Bake()
        {
            ClearRuntimeMessages();
            _inputData["info_callback"] = new Action<string>(info_callback);
            _inputData["final_callback"] = new Action<string>(final_callback);
            Helpers.execute_command("bake", _inputData, _outputData);
        }

        // Register all input params.
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Project", "proj", "Output from «sphe_Project» component (Custom Dictionary)", GH_ParamAccess.item);
            pManager.AddGenericParameter("Single", "sin", "Output from «sphe_Single Surface» component (Custom Dictionary)", GH_ParamAccess.item);
            pManager.AddGenericParameter("Solid", "sol", "Output from «sphe_Solid Surface» component (Custom Dictionary)", GH_ParamAccess.item);
            pManager.AddTextParameter("Outputs", "outs", "what output should be calculated, arbitrary text with (0=Single, 1=Solid, 2=Labyrinths, 3=Halfspaces), default is '0'", GH_ParamAccess.item);

            // Inputs 0 and 1 remain required, and SolveInstance reports an error and stops when
            // either is missing.
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        // Register all output params.
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Message", "Msg", "Brirelio Engine Console Output", GH_ParamAccess.item);
            pManager.AddMeshParameter("Single Mesh", "msin", "Single Surface: sheet geometry without thickness", GH_ParamAccess.item);
            pManager.AddMeshParameter("Solid Mesh", "msol", "Solid Surface: printable solid geometry", GH_ParamAccess.item);
            pManager.AddMeshParameter("Halfspaces", "mhal", "Halfspaces", GH_ParamAccess.item);
            pManager.AddMeshParameter("Labyrinth", "mlab", "Labyrinths", GH_ParamAccess.list);

        }

        // Solve instance
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Each input is read into a fresh DictionaryGoo, so an empty optional input stores an
            // empty dictionary instead of the previous value.
            DictionaryGoo dict = new DictionaryGoo(new Dictionary<string, object>());

            if (!DA.GetData(0, ref dict))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Project Settings is required");
                return;
            }

            _inputData["blocking"] = false;
            _inputData["project_info"] = dict;

            dict = new DictionaryGoo(new Dictionary<string, object>());

            // When Single is missing, project_info has already been updated but single_info keeps
            // its old value.
            if (!DA.GetData(1, ref dict))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Single Settings is required");
                return;
            }

            _inputData["single_info"] = dict;

            dict = new DictionaryGoo(new Dictionary<string, object>());
            // The result is ignored, so solid_info is an empty DictionaryGoo when nothing is
            // connected.
            DA.GetData(2, ref dict);
            _inputData["solid_info"] = dict;

            // If input 3 is empty, "0" is kept, which by the input's description selects Single
            // only.
            string outputs = "0";

            DA.GetData(3, ref outputs);
            _inputData["outputs"] = outputs;

            // Results come from whatever earlier compute or bake left in _outputData, and a
            // missing key leaves its output empty.
            if (_outputData.ContainsKey("output"))
            {
                DA.SetData(0, _outputData["output"]);
            }

            if (_outputData.ContainsKey("error"))
            {
                // Error and warning are added again on every solve while their keys remain.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, _outputData["error"].ToString());
            }

            if (_outputData.ContainsKey("warning"))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, _outputData["warning"].ToString());
            }

            if (_outputData.ContainsKey("single"))
            {
                DA.SetData(1, _outputData["single"]);
            }
            if (_outputData.ContainsKey("solid"))
            {
                DA.SetData(2, _outputData["solid"]);
            }
            if (_outputData.ContainsKey("halfspace_front"))
            {
                // Output indices 3 and 4 follow registration order: halfspace_front goes to
                // Halfspaces and labyrinth_front goes to Labyrinth.
                DA.SetData(3, _outputData["halfspace_front"]);
            }
            if (_outputData.ContainsKey("labyrinth_front"))
            {
                DA.SetData(4, _outputData["labyrinth_front"]);
            }

        }

        protected override Bitmap Icon
        {
            get
            {
                return Helpers.namedBitmap("gha_compute");
            }
        }

        public override Guid ComponentGuid
        {
            // The Guid must stay fixed, because Grasshopper uses it to match saved definitions to
            // this component.
            get { return new Guid("210347da-952f-4403-b719-45c7f8a02f23"); }
        }
    }

    public class VertexConverter
    {
        /// <summary>
        /// Reads x, y, z triples, so [0,0,0, 1,2,3] yields two points. The length must be a
        /// multiple of 3, and because the do-while body runs once, an empty array throws.
        /// </summary>
        public static List<Point3d> ConvertToPoints(float[] vertices)
        {
            var points = new List<Point3d>();
            var numVertices = vertices.Length;

            var i = 0;
            do
            {
                points.Add(new Point3d(vertices[i], vertices[i + 1], vertices[i + 2]));
                i += 3;
            }
            while (i < numVertices);

            return points;
        }
    }

    public class FaceConverter
    {
        public static List<MeshFace> ConvertToFaces(int[] faces)
        {
            var meshFaces = new List<MeshFace>();
            var numFaces = faces.Length;
            var i = 0;
            do
            {
                // Each triple gives the vertex indices of one triangle; for example, [0,1,2]
                // yields one face. As with vertices, an empty array throws.
                meshFaces.Add(new MeshFace(faces[i], faces[i + 1], faces[i + 2]));
                i += 3;
            }
            while (i < numFaces);

            return meshFaces;
        }
    }

    public class ColorConverter
    {
        /// <summary>
        /// A colour length of 3 gives opaque colours, so [10,20,30] becomes ARGB (255,10,20,30). A
        /// length of 4 reads alpha first, and any other length throws on the first iteration.
        /// </summary>
        public static List<Color> ConvertToColors(byte[] colors, int color_length)
        {
            var counter = 0;
            var colorlist = new List<Color>();
            do
            {
                if(color_length == 3)
                {
                    colorlist.Add(Color.FromArgb(255, colors[counter], colors[counter + 1], colors[counter + 2]));
                    counter += 3;
                }
                else if (color_length == 4)
                {
                    colorlist.Add(Color.FromArgb(colors[counter], colors[counter + 1], colors[counter + 2], colors[counter + 3]));
                    counter += 4;
                }
                else
                {
                    throw new ArgumentException("Invalid color format. Color must be either 3-byte or 4-byte long.");
                }
            }
            while (counter < colors.Length);
            return colorlist;
        }
    }
    public class GetMesh
    {
        /// <summary>
        /// The counts must match the payload layout: numFloats 4-byte floats, then numInts 4-byte
        /// ints, then numBytes single bytes, all little-endian.
        /// </summary>
        public static Mesh Get(string s, int numFloats, int numInts, int numBytes, int color_length)
        {
            // these lists will hold the results
            float[] floats = new float[numFloats];
            int[] ints = new int[numInts];
            byte[] bytes = new byte[numBytes];

            // read the float and ints back
            using (var memoryStream = new MemoryStream(System.Convert.FromBase64String(s)))
            {
                using (var deflateStream = new System.IO.Compression.DeflateStream(memoryStream, System.IO.Compression.CompressionMode.Decompress))
                {
                    using (var decompressedStream = new MemoryStream())
                    {
                        deflateStream.CopyTo(decompressedStream);
                        decompressedStream.Seek(0, System.IO.SeekOrigin.Begin);

                        using (var reader = new BinaryReader(decompressedStream))
                        {
                            // read floats
                            for (int i = 0; i < numFloats; i++)
                            {
                                byte[] floatBytes = reader.ReadBytes(4);
                                // The payload is little-endian, so the bytes are reversed only on
                                // big-endian hosts.
                                if (!BitConverter.IsLittleEndian)
                                    Array.Reverse(floatBytes);
                                floats[i] = BitConverter.ToSingle(floatBytes, 0);
                            }

                            // read ints
                            for (int i = 0; i < numInts; i++)
                            {
                                byte[] intBytes = reader.ReadBytes(4);
                                if (!BitConverter.IsLittleEndian)
                                    Array.Reverse(intBytes);
                                // ReadBytes returns fewer than 4 bytes at the end of the stream;
                                // the index is logged and ToInt32 then throws for the short array.
                                if(intBytes.Length < 4){
                                    RhinoApp.WriteLine(i.ToString());
                                }
                                ints[i] = BitConverter.ToInt32(intBytes, 0);
                            }

                            for (int i = 0; i < numBytes; i++)
                            {
                                // ReadByte throws EndOfStreamException if the payload ends before
                                // numBytes bytes are read.
                                bytes[i] = reader.ReadByte();
                            }
                        }
                    }
                }
            }

            // reconstruct the mesh
            Mesh mesh = new Mesh();
            mesh.Vertices.AddVertices(VertexConverter.ConvertToPoints(floats));
            mesh.Faces.AddFaces(FaceConverter.ConvertToFaces(ints));
            // Vertex colours are set only when numBytes is greater than zero, so colour data is
            // optional.
            if (bytes.Length > 0)
            {
                var colorlist = ColorConverter.ConvertToColors(bytes, color_length);
                mesh.VertexColors.SetColors(colorlist.ToArray());
            }
            return mesh;
        }
    }


}
