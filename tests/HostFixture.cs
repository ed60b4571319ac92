/*
 * Sets up one shared host for every test class in the host collection and gives each test a new
 * document. HostFixture points XDG_CONFIG_HOME at a new temp folder, starts the Python server
 * script, publishes its URL through VELVIRIX_API_URL and then loads velviRix.dll into Rhino. Tests
 * run one at a time because they share the console, environment variables and the active document.
 * HostTest's constructor makes its own document active, deletes the saved velviRix settings folder
 * and restores the server URL, so a key or URL set by one test does not reach the next.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the server stand-in and loads the plug-in once, as Rhino does; the application-data folder is a
/// temporary one.</summary>
public class HostFixture : IDisposable
{
    /// <summary>
    /// Walks up from the output folder to the first folder that contains stubs.
    /// </summary>
    public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
    public static readonly string PlugInPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "velviRix.dll");
    readonly Process server;

    public HostFixture()
    {
        // Set before the plug-in loads, so its application-data folder lies in a new temp folder
        // for this run.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "velviRix-tests-" + Guid.NewGuid()));
        server = StartServer(out string url);
        Url = url;
        Environment.SetEnvironmentVariable("VELVIRIX_API_URL", Url);
        RhinoDoc.ActiveDoc = RhinoDoc.Create(null);
        // The load result is kept for ComponentTests to assert rather than checked here.
        LoadResult = PlugIn.LoadPlugIn(PlugInPath, out Guid id);
    }

    public string Url { get; }
    public LoadPlugInResult LoadResult { get; }

    static string FindRoot(string dir) => Directory.Exists(Path.Combine(dir, "stubs")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));

    public static Process StartServer(out string url)
    {
        // python3 -u keeps the server's output unbuffered, so its first line arrives at once.
        // ReadLine waits for that line, and its last word is taken as the URL.
        var process = Process.Start(new ProcessStartInfo("python3", "-u " + Path.Combine(Root, "stubs", "brirelio_server.py") + " 0")
        { UseShellExecute = false, RedirectStandardOutput = true });
        url = process.StandardOutput.ReadLine().Split(' ').Last();
        return process;
    }

    /// <summary>
    /// Stops the server when the collection is done.
    /// </summary>
    public void Dispose() => server.Kill();
}

[CollectionDefinition("host")]
public class HostCollection : ICollectionFixture<HostFixture> { }

[Collection("host")]
public abstract class HostTest
{
    protected readonly HostFixture Host;
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own document.
    /// </summary>
    protected readonly RhinoDoc Doc = RhinoDoc.Create(null);

    protected HostTest(HostFixture host)
    {
        Host = host;
        RhinoDoc.ActiveDoc = Doc;
        // Deleting the folder removes any API key saved by an earlier test.
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "velviRix");
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
        // Undoes the unreachable URL that some tests set.
        Environment.SetEnvironmentVariable("VELVIRIX_API_URL", host.Url);
    }

    /// <summary>Types a command on the command line with the answers to its prompts; returns what it printed.</summary>
    protected static string Run(string command, params string[] answers)
    {
        // Console input and output are swapped and then restored in finally, even if the command
        // throws.
        TextReader input = Console.In;
        TextWriter output = Console.Out;
        var printed = new StringWriter();
        // The answers are joined with newlines plus a final one so the last prompt also gets a
        // whole line; an empty answer becomes an empty line.
        Console.SetIn(new StringReader(string.Join("\n", answers) + "\n"));
        Console.SetOut(printed);
        try { RhinoApp.RunScript(command, false); }
        finally { Console.SetIn(input); Console.SetOut(output); }
        return printed.ToString();
    }

    protected static string Printed(Action action)
    {
        TextWriter output = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { action(); }
        finally { Console.SetOut(output); }
        return printed.ToString();
    }

    public static Mesh Box(double size = 10)
    {
        var mesh = new Mesh();
        // Eight vertices, four at z 0 and four at z size, make six quads. The bottom face is wound
        // 0,3,2,1, the opposite way to the top.
        foreach (var z in new[] { 0.0, size })
        {
            mesh.Vertices.Add(0, 0, z); mesh.Vertices.Add(size, 0, z); mesh.Vertices.Add(size, size, z); mesh.Vertices.Add(0, size, z);
        }
        mesh.Faces.AddFace(0, 3, 2, 1); mesh.Faces.AddFace(4, 5, 6, 7); mesh.Faces.AddFace(0, 1, 5, 4);
        mesh.Faces.AddFace(1, 2, 6, 5); mesh.Faces.AddFace(2, 3, 7, 6); mesh.Faces.AddFace(3, 0, 4, 7);
        return mesh;
    }

    protected RhinoObject Add(string name, GeometryBase geometry = null) =>
        Doc.Objects.Find(Doc.Objects.Add(geometry ?? Box(), new ObjectAttributes { Name = name }));

    protected RhinoObject[] OnLayer(string path)
    {
        int index = Doc.Layers.FindByFullPath(path, -1);
        // An unknown path gives an empty array, so tests can assert Empty on a layer that was
        // never created.
        return index < 0 ? new RhinoObject[0] : Doc.Objects.FindByLayer(Doc.Layers[index]);
    }

    /// <summary>A project "p" with its env mesh and, where asked, a density point.</summary>
    protected void Project(bool density = false)
    {
        Add("env");
        Run("sphe_project_new", "p", "env");
        if (density) Run("sphe_add_field_point", "density", "2.5", "1,2,3");
    }

    protected static void SetKey() => Run("sphe_set_api_key", "test-key");

    /// <summary>Mouse down and up at the middle of the attributes, fromBottom above their bottom edge; returns the
    /// mouse-down response.</summary>
    protected static GH_ObjectResponse Click(GH_ComponentAttributes attributes, float fromBottom)
    {
        // PerformLayout sets Bounds, which At needs to place the click.
        attributes.PerformLayout();
        GH_ObjectResponse response = attributes.RespondToMouseDown(new GH_Canvas(), At(attributes, fromBottom));
        attributes.RespondToMouseUp(new GH_Canvas(), At(attributes, fromBottom));
        return response;
    }

    /// <summary>A left-button event at the middle of the attributes, fromBottom above their bottom edge.</summary>
    protected static GH_CanvasMouseEvent At(GH_ComponentAttributes attributes, float fromBottom) =>
        new GH_CanvasMouseEvent(new PointF(attributes.Bounds.X + attributes.Bounds.Width / 2, attributes.Bounds.Bottom - fromBottom), MouseButtons.Left);

    /// <summary>
    /// First throws when no input has that nickname.
    /// </summary>
    protected static IGH_Param Input(GH_Component component, string nickname) => component.Params.Input.First(p => p.NickName == nickname);
}
