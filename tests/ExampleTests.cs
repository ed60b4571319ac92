/*
 * Starts the example executable under mono as a separate process, writes a script to its standard
 * input and returns all it printed, failing unless it exits with code 0. Without arguments it
 * reads typed commands line by line. With grasshopper, an OBJ file and key=value options it solves
 * a definition built from that file and clicks the compute component's buttons. WithObj writes an
 * altered OBJ to the temp folder for the cases that need other geometry.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>The example host, started in each mode as a user starts it.</summary>
public class ExampleTests : HostTest
{
    public ExampleTests(HostFixture host) : base(host) { }

    static string Start(string arguments, string input)
    {
        var info = new ProcessStartInfo("mono", Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "velviRix.example.exe") + " " + arguments)
        { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Path.GetTempPath() };
        using (Process process = Process.Start(info))
        {
            // Input is closed so the process sees the end of its script. All output is read before
            // WaitForExit, so a full output pipe cannot block the child.
            process.StandardInput.Write(input);
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output;
        }
    }

    /// <summary>
    /// Found through HostFixture.Root, the folder that holds stubs.
    /// </summary>
    static readonly string Obj = Path.Combine(HostFixture.Root, "example", "box.obj");

    [Fact]
    public void RhinoModeRunsTypedCommandsOnImportedObjects()
    {
        // Each line is one command or one prompt answer, and _Exit ends the session.
        string output = Start("", "sphe_about\n_Import " + Obj + "\nsphe_project_new\np\nenv\n_ClickButton Restart Brirelio Inspector\n_ClosePanel\n_Exit\n");
        Assert.Contains("velviRix version 1.0.0", output);
        Assert.Contains("Imported curve: polyline, 3 points", output);
        Assert.Contains("Project p created", output);
        Assert.Contains("- env: sphe_env", output);
    }

    [Fact]
    public void GrasshopperModeRunsADefinitionFromSolveToBake()
    {
        SetKey();
        string png = Path.Combine(Path.GetTempPath(), "sphe_Compute_test.png");
        // values=2 gives the field value printed at the dot, outputs=01 picks the result meshes,
        // and png names the image file to save.
        string output = Start("grasshopper " + Obj + " values=2 outputs=01 png=" + png, "");
        Assert.Contains("dot 5,5,5: 2", output);
        Assert.Contains("msol = mesh, 8 vertices, 12 faces", output);
        Assert.Contains("Baked project_name::results::part_name solid", output);
        Assert.True(File.Exists(png));
    }

    static string WithObj(string arguments, string obj)
    {
        string file = Path.Combine(Path.GetTempPath(), "velviRix_test.obj");
        File.WriteAllText(file, obj);
        return Start("grasshopper " + file + " " + arguments, "");
    }

    [Fact]
    public void GrasshopperModeSendsEveryBoundaryMeshOfOneComponent()
    {
        SetKey();
        // Adds an object named boundary with one triangle. OBJ indices are 1-based and count
        // across the whole file, so 17 to 19 refer to the three vertices added after box.obj's
        // sixteen. Together with the boundary already in box.obj, two boundaries are sent.
        string output = WithObj("outputs=1", File.ReadAllText(Obj) + "o boundary\nv 0 0 1\nv 1 0 1\nv 0 1 1\nf 17 18 19\n");
        Assert.Contains("2 boundaries", output);
        Assert.Contains("Baked project_name::results::part_name solid", output);
    }

    [Fact]
    public void GrasshopperModeShowsAFailedSolveAsErrorAndReportsAThrowingClick()
    {
        // Three values raise the field's size error, and renaming env to envelope makes the
        // Compute click throw KeyNotFoundException, which is printed after its Click line. Bake
        // then has nothing to bake, and the canvas image is still saved.
        string output = WithObj("values=1,2,3", File.ReadAllText(Obj).Replace("o env", "o envelope"));
        Assert.Contains("sphe_Field:\n  Error: Eiter values has to have same size as points or it has only one value", output);
        Assert.Contains("Click Compute\nSystem.Collections.Generic.KeyNotFoundException", output);
        Assert.Contains("Click Bake\nNothing to bake: compute first.", output);
        Assert.Contains("Saved sphe_Compute.png", output);
    }
}
