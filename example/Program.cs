// The example host: does the host's part of Rhino and Grasshopper, and no more; what plays them is in stubs/.
// Rhino mode (default): loads velviRix.dll as Rhino does, then reads standard input as Rhino's command line: a line
// naming a command runs it, its prompts read the following lines. Host lines: _Import <file.obj>,
// _ClickButton <text>, _ClosePanel, _Exit.
// Grasshopper mode: grasshopper <file.obj> [values=1,2] [vectors=0,0,1;1,0,0] [outputs=01] [drt=0.4] [trigger] [old]
// [png=<file>]: places the plug-in's components, sets and wires their inputs, solves, clicks Compute and Bake (or
// raises Trigger), prints what each component shows and saves sphe_Compute's drawing as a PNG.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.UI;

static class Program
{
    /// <summary>
    /// Both modes load the plug-in from beside the executable. Rhino mode uses PlugIn.LoadPlugIn
    /// and Grasshopper mode uses reflection over the same file.
    /// </summary>
    static readonly string PlugInPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "velviRix.dll");

    static int Main(string[] args)
    {
        // Numbers turned into or read from text with the current culture, such as point locations
        // printed by Describe, follow invariant rules whatever the machine's locale.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        // An active document must exist before either mode runs: Import adds to it, OpenPanels
        // asks it for its serial number, and Grasshopper mode lists baked objects from it.
        RhinoDoc.ActiveDoc = RhinoDoc.Create(null);
        // Only a first argument of exactly "grasshopper" selects Grasshopper mode, which receives
        // the remaining arguments; otherwise Rhino mode runs and all arguments are ignored.
        return args.Length > 0 && args[0] == "grasshopper" ? GrasshopperMode(args.Skip(1).ToArray()) : RhinoMode();
    }

    static int RhinoMode()
    {
        // Exit code 1 when the plug-in does not load; 0 comes only from _Exit or the end of input.
        if (PlugIn.LoadPlugIn(PlugInPath, out Guid id) != LoadPlugInResult.Success)
            return 1;
        Console.WriteLine("velviRix loaded: " + string.Join(" ", Command.GetCommandNames(true, true)));
        while (true)
        {
            // Idle handlers get a turn before every line is read, so work a command left for idle
            // time runs before the next command starts.
            RhinoApp.RaiseIdle();
            // End of input (null) ends the session as _Exit does; trimming lets host words match
            // despite surrounding spaces.
            string line = Console.In.ReadLine()?.Trim();
            if (line == null || line.Equals("_Exit", StringComparison.OrdinalIgnoreCase))
                return 0;
            // At most two parts: "_Import my shapes.obj" gives the word "_Import" and the argument
            // "my shapes.obj", so a path may contain spaces.
            string[] words = line.Split(new[] { ' ' }, 2);
            string argument = words.Length > 1 ? words[1].Trim() : "";
            // The first word is matched case-insensitively; a blank line does nothing, and any
            // line that is not a host line goes whole to RunScript, whose prompts then read the
            // following input lines.
            switch (words[0].ToLowerInvariant())
            {
                case "": break;
                case "_import": Import(argument); break;
                case "_clickbutton":
                    // Children reaches every nested control, so a button anywhere in any open
                    // panel counts; the first whose Text equals the argument exactly, case
                    // included, is clicked.
                    var button = OpenPanels().SelectMany(p => p.Children).OfType<Eto.Forms.Button>().FirstOrDefault(b => b.Text == argument);
                    if (button == null) Console.WriteLine("No open panel has a button " + argument);
                    else button.PerformClick();
                    break;
                case "_closepanel":
                    foreach (Guid panel in Panels.GetOpenPanelIds()) Panels.ClosePanel(panel);
                    break;
                default: RhinoApp.RunScript(line, true); break;
            }
        }
    }

    /// <summary>
    /// Panels whose object is null or not an Eto panel are dropped by OfType.
    /// </summary>
    static IEnumerable<Eto.Forms.Panel> OpenPanels() =>
        Panels.GetOpenPanelIds().Select(id => Panels.GetPanel(id, RhinoDoc.ActiveDoc.RuntimeSerialNumber)).OfType<Eto.Forms.Panel>();

    static void Import(string path)
    {
        // One document object per entry, in file order; entries may share a name, as every point
        // of one p line does.
        foreach (var named in ReadObj(path))
        {
            var attributes = new ObjectAttributes { Name = named.Key };
            RhinoDoc.ActiveDoc.Objects.Add(named.Value, attributes);
            Console.WriteLine("Imported " + named.Key + ": " + Describe(named.Value));
        }
    }

    /// <summary>
    /// Goo is unwrapped through ScriptVariable so wrapped geometry reads like the geometry itself;
    /// other goo uses ToString, and null gives null, which prints as nothing when concatenated.
    /// </summary>
    static string Describe(object value)
    {
        switch (value)
        {
            case Mesh mesh: return "mesh, " + mesh.Vertices.Count + " vertices, " + mesh.Faces.Count + " faces" + (mesh.VertexColors.Count > 0 ? ", coloured" : "");
            case Rhino.Geometry.Point point: return "point " + point.Location;
            case PolylineCurve curve: return "polyline, " + curve.PointCount + " points";
            case Grasshopper.Kernel.Types.IGH_Goo goo: return goo.ScriptVariable() is GeometryBase geometry ? Describe(geometry) : goo.ToString();
            default: return value?.ToString();
        }
    }

    /// <summary>An OBJ file's objects by name: faces (f) make a mesh, points (p) points, lines (l) polylines.</summary>
    static List<KeyValuePair<string, GeometryBase>> ReadObj(string path)
    {
        var found = new List<KeyValuePair<string, GeometryBase>>();
        // OBJ indices are 1-based and count every v line so far in the whole file, so this list is
        // shared by all objects.
        var vertices = new List<Point3d>();
        string name = "object";
        Mesh mesh = null;
        // Maps a file vertex index (0-based) to its index in the current mesh, so faces sharing a
        // corner share one mesh vertex.
        var meshIndex = new Dictionary<int, int>();
        foreach (string raw in File.ReadAllLines(path))
        {
            // A null separator splits on any whitespace, and dropping empty entries makes blank
            // lines and repeated spaces harmless.
            string[] w = raw.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            // For p, l and f lines each following word becomes a 0-based index from the part
            // before the first slash: "f 3/1/2 4/2/2 5/3/2" gives 2, 3 and 4.
            int[] indices = "plf".Contains(w[0]) ? w.Skip(1).Select(s => int.Parse(s.Split('/')[0]) - 1).ToArray() : null;
            // Lines with any other keyword, such as # comments or vn normals, match no case and
            // are skipped.
            switch (w[0])
            {
                // Only a new o or g line ends the current mesh; consecutive faces under one name
                // go into one mesh even with v, p or l lines between them.
                case "o": case "g": name = w.Length > 1 ? w[1] : "object"; mesh = null; break;
                // Only the first three coordinates are read; a v line with fewer throws.
                case "v": vertices.Add(new Point3d(Double(w[1]), Double(w[2]), Double(w[3]))); break;
                // Each index of a p line becomes its own point, all under the current name.
                case "p": found.AddRange(indices.Select(i => new KeyValuePair<string, GeometryBase>(name, new Rhino.Geometry.Point(vertices[i])))); break;
                // One polyline per l line, through its vertices in the order listed.
                case "l": found.Add(new KeyValuePair<string, GeometryBase>(name, new PolylineCurve(indices.Select(i => vertices[i])))); break;
                case "f":
                    if (mesh == null)
                    {
                        mesh = new Mesh();
                        meshIndex.Clear();
                        found.Add(new KeyValuePair<string, GeometryBase>(name, mesh));
                    }
                    // Example: "f 1 2 3" then "f 1 3 4" map file indices 0, 1, 2 to mesh vertices
                    // 0, 1, 2. The second face then reuses 0 and 2 and adds file index 3 as mesh
                    // vertex 3.
                    int[] local = indices.Select(i => meshIndex.TryGetValue(i, out int j) ? j : meshIndex[i] = mesh.Vertices.Add(vertices[i].X, vertices[i].Y, vertices[i].Z)).ToArray();
                    // Three corners make a triangle; otherwise the first four make a quad and any
                    // further corners are dropped.
                    if (local.Length == 3) mesh.Faces.AddFace(local[0], local[1], local[2]);
                    else mesh.Faces.AddFace(local[0], local[1], local[2], local[3]);
                    break;
            }
        }
        return found;
    }

    static double Double(string text) => double.Parse(text, CultureInfo.InvariantCulture);

    static int GrasshopperMode(string[] args)
    {
        // The OBJ is only read, not added to the Rhino document. Its points feed the field inputs,
        // and objects named env, dfenv, boundary, cavity and detail feed the matching inputs.
        var objects = ReadObj(args[0]);
        // Each argument is key=value, or a bare key mapped to "true". Only the first '=' splits,
        // so a value may contain '=', and a repeated key makes ToDictionary throw.
        var options = args.Skip(1).Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "true");
        bool old = options.ContainsKey("old");
        // Makes one instance of every concrete component type in the plug-in, using its
        // parameterless constructor; Place picks from this pool.
        List<GH_Component> available = Assembly.LoadFrom(PlugInPath).GetTypes()
            .Where(t => t.IsSubclassOf(typeof(GH_Component)) && !t.IsAbstract)
            .Select(t => (GH_Component)Activator.CreateInstance(t)).ToList();
        var document = new GH_Document();
        GH_Component Place(string name)
        {
            // For sphe_Compute and sphe_Boundary, "old" picks the component with hidden exposure
            // and its absence the one without; every other name always takes the one without.
            // First throws when none matches.
            GH_Component component = available.First(c => c.Name == name && (c.Exposure == GH_Exposure.hidden) == (old && (name == "sphe_Compute" || name == "sphe_Boundary")));
            Console.WriteLine("Placed " + name + (component.Exposure == GH_Exposure.hidden ? " (old)" : "") + ", icon " + (component.Icon_24x24 == null ? "missing" : "loaded"));
            // Added without solving, so nothing runs until every input is set and wired.
            document.AddObject(component, false);
            return component;
        }
        // Inputs are found by nickname; a nickname the component lacks throws.
        IGH_Param Input(GH_Component c, string nickname) => c.Params.Input.First(p => p.NickName == nickname);
        void Set(GH_Component c, string nickname, IEnumerable<object> values)
        {
            // An empty sequence leaves the input's existing set values, such as registered
            // defaults, unchanged.
            if (values.Any()) Input(c, nickname).SetPersistentData(values.ToArray());
        }
        IEnumerable<object> Named(string name) => objects.Where(o => o.Key == name).Select(o => (object)o.Value);
        IEnumerable<object> Option(string key, Func<string, object> parse, char separator = ',') =>
            options.TryGetValue(key, out string text) ? text.Split(separator).Select(parse) : Enumerable.Empty<object>();

        // Every imported point's location in file order, whatever its name.
        var points = objects.Where(o => o.Value is Rhino.Geometry.Point).Select(o => (object)((Rhino.Geometry.Point)o.Value).Location).ToList();
        GH_Component field = Place("sphe_Field"), vectorField = Place("sphe_VectorField"), single = Place("sphe_Single"),
            solid = Place("sphe_Solid"), project = Place("sphe_Project"), boundary = Place("sphe_Boundary"),
            cavity = Place("sphe_Cavity"), detail = Place("sphe_Detail"), compute = Place("sphe_Compute");
        // The points reach a field only when its values are given, so "values=1,2" pairs the two
        // numbers with the file's points in order.
        Set(field, "p", options.ContainsKey("values") ? points : new List<object>());
        Set(field, "v", Option("values", s => (object)Double(s)));
        Set(vectorField, "p", options.ContainsKey("vectors") ? points : new List<object>());
        // Vectors are separated by ';' and their components by ',': "0,0,1;1,0,0" gives (0,0,1)
        // and (1,0,0). A vector with fewer than three numbers throws.
        Set(vectorField, "v", Option("vectors", s => { var x = s.Split(',').Select(Double).ToArray(); return new Vector3d(x[0], x[1], x[2]); }, ';'));
        Set(single, "env", Named("env"));
        Set(single, "dfe", Named("dfenv"));
        Set(boundary, "msh", Named("boundary"));
        Set(cavity, "msh", Named("cavity"));
        Set(cavity, "f / b", new object[] { true });
        Set(detail, "msh", Named("detail"));
        Set(project, "DRT", Option("drt", s => (object)Double(s)));
        // "outputs=01" has no ',', so it arrives as the single string "01".
        Set(compute, "outs", Option("outputs", s => s));
        // The field always feeds single; the cavity, boundary and detail wires exist only when the
        // OBJ has objects with those names.
        Input(single, "d/").AddSource(field.Params.Output[0]);
        if (Named("cavity").Any()) Input(single, "cvty").AddSource(cavity.Params.Output[0]);
        if (Named("boundary").Any()) Input(solid, "bdry").AddSource(boundary.Params.Output[0]);
        if (Named("detail").Any()) Input(solid, "dtl").AddSource(detail.Params.Output[0]);
        Input(compute, "proj").AddSource(project.Params.Output[0]);
        Input(compute, "sin").AddSource(single.Params.Output[0]);
        Input(compute, "sol").AddSource(solid.Params.Output[0]);

        // Trigger applies only to the new components; with old it is ignored and Compute is
        // clicked instead.
        bool trigger = options.ContainsKey("trigger") && !old;
        // Setting trig to false before the first solve makes the later true a change from false.
        if (trigger) Set(compute, "trig", new object[] { false });
        document.NewSolution(false);
        Print(document);
        var canvas = new GH_Canvas();
        // Layout fixes Bounds, which places both clicks (centred, 40 and 15 units above the bottom
        // edge) and sizes the picture. Bounds is read once here and reused after later solves.
        compute.Attributes.PerformLayout();
        RectangleF bounds = compute.Attributes.Bounds;
        if (trigger)
        {
            Console.WriteLine("Trigger: false -> true");
            Set(compute, "trig", new object[] { true });
            document.NewSolution(false);
        }
        else
        {
            // After a click that did not throw, waits up to 1200 × 100 ms, about two minutes. It
            // stops once the first output holds data or an Error appears, and raises idle each
            // turn so idle-queued work can finish.
            bool started = Click(compute, canvas, bounds.Bottom - 40, "Compute");
            for (int wait = 0; started && wait < 1200 && compute.Params.Output[0].VolatileDataCount == 0
                 && compute.RuntimeMessages(GH_RuntimeMessageLevel.Error).Count == 0; wait++)
            {
                Thread.Sleep(100);
                RhinoApp.RaiseIdle();
            }
        }
        Print(document);
        // Bake is clicked whether or not compute produced anything; whatever it throws is printed.
        Click(compute, canvas, bounds.Bottom - 15, "Bake");
        Print(document);
        // This mode adds nothing to the Rhino document itself, so each object listed came from
        // baking.
        foreach (RhinoObject baked in RhinoDoc.ActiveDoc.Objects)
            Console.WriteLine("Baked " + RhinoDoc.ActiveDoc.Layers[baked.Attributes.LayerIndex].FullPath + " " + baked.Attributes.Name + ": " + Describe(baked.Geometry));

        string png = options.TryGetValue("png", out string file) ? file : "sphe_Compute.png";
        // The picture is the bounds plus a 10-unit margin on each side: bounds of 150 by 100 give
        // a 170 by 120 bitmap.
        using (var bitmap = new Bitmap((int)bounds.Width + 20, (int)bounds.Height + 20))
        using (canvas.Graphics = Graphics.FromImage(bitmap))
        {
            canvas.Graphics.Clear(Color.WhiteSmoke);
            // Shifts drawing so the bounds' top-left corner lands at (10, 10).
            canvas.Graphics.TranslateTransform(10 - bounds.X, 10 - bounds.Y);
            compute.Attributes.RenderToCanvas(canvas, GH_CanvasChannel.Objects);
            bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
        }
        Console.WriteLine("Saved " + png);
        return 0;
    }

    /// <summary>Mouse down and up in the middle of a button, as a user clicks it; what the click throws is printed, as
    /// Rhino's UI reports it, and the run goes on.</summary>
    static bool Click(GH_Component component, GH_Canvas canvas, float y, string button)
    {
        Console.WriteLine("Click " + button);
        var at = new PointF(component.Attributes.Bounds.X + component.Attributes.Bounds.Width / 2, y);
        try
        {
            component.Attributes.RespondToMouseDown(canvas, new GH_CanvasMouseEvent(at, MouseButtons.Left));
            component.Attributes.RespondToMouseUp(canvas, new GH_CanvasMouseEvent(at, MouseButtons.Left));
            // True means only that neither handler threw, not that a button was hit.
            return true;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            return false;
        }
    }

    static void Print(GH_Document document)
    {
        // Components print in the order they were added.
        foreach (GH_Component component in document.Objects)
        {
            Console.WriteLine(component.Name + ":");
            // Messages print by level, errors first; then every non-null item of each output is
            // printed.
            foreach (GH_RuntimeMessageLevel level in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark })
                foreach (string message in component.RuntimeMessages(level))
                    Console.WriteLine("  " + level + ": " + message);
            foreach (IGH_Param output in component.Params.Output)
                foreach (var goo in output.VolatileData.AllData(true))
                    Console.WriteLine("  " + output.NickName + " = " + Describe(goo));
            // Each component's viewport drawing also runs, with a fresh display pipeline, so its
            // preview code is exercised after every print.
            component.DrawViewportWires(new GH_PreviewArgs(new Rhino.Display.DisplayPipeline()));
        }
    }
}
