/*
 * Runs computations against the local Python server that HostFixture starts, through the
 * sphe_compute and restore commands and through the compute component's buttons and trigger input.
 * Definition wires a field into the single-surface settings and then project, single and solid
 * into the compute component, and solves once. A Compute click returns before the answer arrives,
 * so WaitForResult raises idle events until the first output or an error shows up. Button clicks
 * use the heights 40 for Compute and 15 for Bake above the component's bottom edge.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using velviRix;
using Xunit;

/// <summary>sphe_compute, the restore commands and sphe_Compute's Compute, Bake and Trigger against the server stand-in.</summary>
public class ComputeTests : HostTest
{
    public ComputeTests(HostFixture host) : base(host) { }

    [Fact]
    public void ComputeAddsTheResultMeshesAndPrintsTheConsoleText()
    {
        SetKey();
        Project(density: true);
        Add("b");
        Run("sphe_add_boundary", "b", "", "", "", "", "", "", "");
        // The two answers are the outputs string 01 and drt 0.8. The printed summary counts the
        // inputs that were sent, and the chosen outputs are kept in the project's tweaks string.
        string printed = Run("sphe_compute", "01", "0.8");
        Assert.Contains("1 density points, 1 boundaries", printed);
        Assert.Contains("drt 0.8", printed);
        Assert.Equal(new[] { "single", "solid" }, OnLayer("p::results::part_name").Select(o => o.Attributes.Name));
        Assert.Equal(12, ((Mesh)OnLayer("p::results::part_name")[0].Geometry).Faces.Count);
        Assert.Contains("\"outputs\":\"01\"", Doc.Strings.GetValue("velviRix.tweaks.p"));
    }

    [Fact]
    public void ComputeRefusalsChangeNothing()
    {
        Project();
        // Without a key the server answers 401, and the message is printed.
        Assert.Contains("(401): an API key is required", Run("sphe_compute", "", ""));
        SetKey();
        Environment.SetEnvironmentVariable("VELVIRIX_API_URL", "http://127.0.0.1:9");
        Assert.Contains("does not answer", Run("sphe_compute", "", ""));
        // The missing-env message appears even though the unreachable URL is still set, so that
        // check runs before any request is made. None of the refusals creates a result layer.
        Doc.Objects.Delete(OnLayer("p::meshes::env").Single().Id, true);
        Assert.Contains("Project p has no env mesh", Run("sphe_compute", "", ""));
        Assert.Empty(OnLayer("p::results::part_name"));
    }

    [Fact]
    public void RestoreCommandsReAddTheLastInputAndAnswer()
    {
        SetKey();
        Project(density: true);
        // Before any compute, both restore commands refuse.
        Assert.Contains("No input is kept for project p", Run("sphe_restore_input"));
        Assert.Contains("No output is kept for project p", Run("sphe_restore_output"));
        Run("sphe_compute", "0", "");
        // After one compute, restore_output adds the two result meshes again, and restore_input
        // adds a second env and a second density point with the same value 2.5.
        Run("sphe_restore_output");
        Assert.Equal(2, OnLayer("p::results::part_name").Length);
        Run("sphe_restore_input");
        Assert.Equal(2, OnLayer("p::meshes::env").Length);
        Assert.Equal(new[] { "2.5", "2.5" }, OnLayer("p::fields::density").Select(o => o.Attributes.GetUserString("value")));
    }

    /// <summary>A definition wired as a user would: field to single, project, single and solid to compute.</summary>
    static (GH_Document, GH_Component) Definition(GH_Component compute, string outputs, bool? trigger = null)
    {
        var document = new GH_Document();
        var field = new BrirelioField();
        var single = new SingleSurfaceSettings();
        var project = new ProjectSettings();
        var solid = new SolidSettings();
        foreach (var component in new[] { field, single, project, solid, compute }) document.AddObject(component, false);
        Input(field, "p").SetPersistentData(new Point3d(1, 1, 1));
        Input(field, "v").SetPersistentData(3.0);
        Input(single, "env").SetPersistentData(Box());
        Input(single, "d/").AddSource(field.Params.Output[0]);
        Input(compute, "proj").AddSource(project.Params.Output[0]);
        Input(compute, "sin").AddSource(single.Params.Output[0]);
        Input(compute, "sol").AddSource(solid.Params.Output[0]);
        Input(compute, "outs").SetPersistentData(outputs);
        // trig gets data only when asked, so the button tests run with no trigger value.
        if (trigger.HasValue) Input(compute, "trig").SetPersistentData(trigger.Value);
        document.NewSolution(false);
        return (document, compute);
    }

    static void WaitForResult(GH_Component compute)
    {
        // Polls every 20 ms for up to 30 s, raising idle each time so that work queued for the
        // idle event can fill the output or post the error.
        var watch = Stopwatch.StartNew();
        while (compute.Params.Output[0].VolatileDataCount == 0 && compute.RuntimeMessages(GH_RuntimeMessageLevel.Error).Count == 0)
        {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "no final callback");
            Thread.Sleep(20);
            RhinoApp.RaiseIdle();
        }
    }

    /// <summary>
    /// ScriptVariable unwraps the goo to its plain value, such as a string or a Mesh; the result is
    /// null when the output is empty.
    /// </summary>
    static object Output(GH_Component component, int index) =>
        component.Params.Output[index].VolatileData.AllData(true).Select(g => g.ScriptVariable()).FirstOrDefault();

    [Fact]
    public void ComputeButtonComputesOnAWorkerThreadAndBakeAddsTheMeshes()
    {
        SetKey();
        var (document, compute) = Definition(new Computation(), "03");
        Click(compute.Attributes, 40);
        // Output 0 is still empty right after the click, so the computation did not finish inside
        // the click.
        Assert.Null(Output(compute, 0));
        WaitForResult(compute);
        Assert.Contains("outputs halfspace_front, single", (string)Output(compute, 0));
        Assert.IsType<Mesh>(Output(compute, 1));
        Assert.IsType<Mesh>(Output(compute, 3));
        // Bake puts the results on the default project_name layers, named after the outputs that
        // 03 selected.
        Click(compute.Attributes, 15);
        Assert.Equal(new[] { "halfspace_front", "single" }, OnLayer("project_name::results::part_name").Select(o => o.Attributes.Name));
    }

    [Fact]
    public void TriggerRisingEdgeComputesBlocking()
    {
        SetKey();
        var (document, compute) = Definition(new Computation(), "1", trigger: true);
        // Starting with trig true does not compute. Only the change from false to true does, and
        // it fills output 2 within that solve, with no waiting.
        Assert.Null(Output(compute, 0));
        Input(compute, "trig").SetPersistentData(false);
        document.NewSolution(false);
        Input(compute, "trig").SetPersistentData(true);
        document.NewSolution(false);
        Assert.IsType<Mesh>(Output(compute, 2));
    }

    [Fact]
    public void OldComputeComputesAndBakes()
    {
        SetKey();
        var (document, compute) = Definition(new ComputationOld(), "0");
        Click(compute.Attributes, 40);
        WaitForResult(compute);
        Click(compute.Attributes, 15);
        Assert.Single(OnLayer("project_name::results::part_name"));
    }

    [Fact]
    public void AnErrorAnswerShowsAsTheComponentsErrorAndBakeHasNothing()
    {
        // SetKey is not called here, and HostTest's constructor removed any saved key, so the
        // server refuses with 401 and Bake has nothing to add.
        var (document, compute) = Definition(new Computation(), "0");
        Click(compute.Attributes, 40);
        WaitForResult(compute);
        Assert.Contains("(401): an API key is required", compute.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
        Click(compute.Attributes, 15);
        Assert.Contains("Nothing to bake: compute first.", compute.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
    }
}
