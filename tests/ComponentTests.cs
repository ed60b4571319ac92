/*
 * Tests the plug-in's Grasshopper components and helper classes without going through the command
 * line. Solve puts one component in a new GH_Document, sets persistent data on inputs found by
 * nickname and runs one solution. It returns the first output's DictionaryGoo value, or null when
 * the component produced nothing, and the tests read that null together with the component's
 * runtime error messages. Other tests create the plug-in's command and component types by
 * reflection, decode a deflated mesh payload built in the test, and click the two-button
 * attributes at fixed heights.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using CustomUI;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.PlugIns;
using velviRix;
using Xunit;

public class ComponentTests : HostTest
{
    public ComponentTests(HostFixture host) : base(host) { }

    static Dictionary<string, object> Solve(GH_Component component, params (string nickname, object[] values)[] inputs)
    {
        var document = new GH_Document();
        document.AddObject(component, false);
        foreach (var input in inputs) Input(component, input.nickname).SetPersistentData(input.values);
        document.NewSolution(false);
        // AllData(true) skips null items. When there is no output, FirstOrDefault gives null, the
        // cast keeps it null, and ?. returns null rather than throwing.
        return ((DictionaryGoo)component.Params.Output[0].VolatileData.AllData(true).FirstOrDefault())?.Value;
    }

    [Fact]
    public void PlugInLoadsWithEveryCommandAndComponentIcon()
    {
        Assert.Equal(LoadPlugInResult.Success, Host.LoadResult);
        // Every concrete Command subclass in the plug-in assembly is created to read its English
        // name. There must be 25 of them, and each one must be registered with Rhino.
        var names = typeof(BrirelioCommand).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Command)) && !t.IsAbstract)
            .Select(t => ((Command)Activator.CreateInstance(t)).EnglishName).ToList();
        Assert.Equal(25, names.Count);
        Assert.Empty(names.Except(Command.GetCommandNames(true, true)));
        // Icons are built inside Printed so that any console message about a resource is caught
        // and can be asserted absent.
        string printed = Printed(() =>
        {
            foreach (Type type in typeof(DictionaryGoo).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(GH_Component))))
                Assert.NotNull(((GH_Component)Activator.CreateInstance(type)).Icon_24x24);
        });
        Assert.DoesNotContain("problem with resource", printed);
    }

    [Fact]
    public void FieldSpreadsOneValueOverAllPointsAndShowsItsErrorOnMismatchedCounts()
    {
        var points = new object[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(2, 0, 0) };
        // One value for three points is spread over all of them, so values becomes 4,4,4.
        var field = Solve(new BrirelioField(), ("p", points), ("v", new object[] { 4.0 }));
        Assert.Equal(new List<double> { 4, 4, 4 }, field["values"]);
        Assert.Equal(3, ((List<Point3d>)field["points"]).Count);
        var mismatched = new BrirelioField();
        // Two values for three points is neither one per point nor a single value, so the solve
        // gives null along with the error. A missing v input also gives null for both field
        // components.
        Assert.Null(Solve(mismatched, ("p", points), ("v", new object[] { 1.0, 2.0 })));
        Assert.Contains("Eiter values has to have same size as points or it has only one value", mismatched.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        Assert.Null(Solve(new BrirelioField(), ("p", points)));
        Assert.Null(Solve(new BrirelioVectorField(), ("p", points)));
    }

    [Fact]
    public void SingleStopsWithItsErrorWhenEnvOrDensityIsMissing()
    {
        var single = new SingleSurfaceSettings();
        // With no inputs the env check is reported first; once env is given, the missing density
        // field is reported.
        Assert.Null(Solve(single));
        Assert.Contains("Envelope mesh (env) input is required.", single.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        single = new SingleSurfaceSettings();
        Assert.Null(Solve(single, ("env", new object[] { Box() })));
        Assert.Contains("Density Field (d/) input is required.", single.RuntimeMessages(GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void ProjectReadsSeedAndMaxTimeByIndex()
    {
        // The inputs rnd and max_t come out as random_seed and max_time, while untouched inputs
        // keep their defaults: drt 0.4 and part part_name.
        var project = Solve(new ProjectSettings(), ("rnd", new object[] { 7 }), ("max_t", new object[] { 30 }));
        Assert.Equal(7, project["random_seed"]);
        Assert.Equal(30, project["max_time"]);
        Assert.Equal(0.4, project["drt"]);
        Assert.Equal("part_name", project["part"]);
    }

    [Fact]
    public void ModifiersKeepTheirKeysAndDetailRequiresItsMesh()
    {
        var boundary = Solve(new BrirelioBoundary(), ("msh", new object[] { Box() }));
        // The order of the keys is part of what is checked, with mesh last.
        Assert.Equal(new[] { "front_back", "hull_thickness", "target_thickness", "blend_distance", "blend_exponent",
            "hull_handle_naked_edges", "hull_normal_negative_only", "mesh" }, boundary.Keys);
        Assert.Equal("10", boundary["front_back"]);
        Assert.Equal(true, boundary["hull_normal_negative_only"]);
        var cavity = Solve(new BrirelioCavity(), ("msh", new object[] { Box() }), ("f / b", new object[] { true }));
        Assert.Equal(new[] { "front_space", "mesh" }, cavity.Keys);
        Assert.Equal(true, cavity["front_space"]);
        var detail = new BrirelioDetail();
        Assert.Null(Solve(detail));
        Assert.Contains("Mesh is required", detail.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        Assert.Equal(new[] { "subtract", "target_thickness", "blend_distance", "blend_exponent", "mesh" },
            Solve(new BrirelioDetail(), ("msh", new object[] { Box() })).Keys);
    }

    /// <summary>
    /// Raw-deflates the payload and Base64-encodes it for GetMesh.Get. The DeflateStream must be
    /// disposed before ToArray so its last block reaches the buffer; MemoryStream.ToArray still
    /// works after the stream is closed.
    /// </summary>
    static string Deflated(byte[] payload)
    {
        var buffer = new MemoryStream();
        using (var deflate = new DeflateStream(buffer, CompressionMode.Compress)) deflate.Write(payload, 0, payload.Length);
        return Convert.ToBase64String(buffer.ToArray());
    }

    [Fact]
    public void GetMeshDecodesADeflatedPayloadWithAndWithoutColours()
    {
        // Nine floats are three vertices, the third at z 0.5, and three ints are one triangle;
        // they are written in that order.
        var floats = new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0.5f };
        var ints = new[] { 0, 1, 2 };
        var colours = new byte[] { 255, 0, 0, 0, 255, 0, 0, 0, 255 };
        byte[] geometry = floats.SelectMany(BitConverter.GetBytes).Concat(ints.SelectMany(BitConverter.GetBytes)).ToArray();

        // Without colour bytes the mesh has no vertex colours. The second call appends nine colour
        // bytes and changes the fourth argument from 0 to 9, so each vertex gets one RGB triple
        // and vertex 1 is green.
        Mesh plain = GetMesh.Get(Deflated(geometry), 9, 3, 0, 3);
        Assert.Equal(3, plain.Vertices.Count);
        Assert.Equal(0.5f, plain.Vertices[2].Z);
        Assert.Equal(new MeshFace(0, 1, 2), plain.Faces.Single());
        Assert.Empty(plain.VertexColors);

        Mesh coloured = GetMesh.Get(Deflated(geometry.Concat(colours).ToArray()), 9, 3, 9, 3);
        Assert.Equal(Color.FromArgb(255, 0, 255, 0), coloured.VertexColors[1]);
    }

    [Fact]
    public void AButtonRunsItsActionAndIgnoresClicksUntilStopAction()
    {
        int computes = 0, bakes = 0;
        var attributes = new ButtonUIAttributes2(new ProjectSettings(), "Compute", "Bake", () => computes++, () => bakes++);
        // A click 40 above the bottom hits Compute and one 15 above hits Bake, and both must
        // capture the mouse.
        void Click(float fromBottom) => Assert.Equal(GH_ObjectResponse.Capture, HostTest.Click(attributes, fromBottom));
        Click(40);
        Assert.Equal(1, computes);
        // After the first Compute click, further clicks run nothing until stop_action is called.
        Click(15);
        Click(40);
        Assert.Equal((1, 0), (computes, bakes));
        attributes.stop_action();
        // A press at 40 released at 100 is not a click, and a stray release at 40 afterwards does
        // not count either, so computes stays at 1 until the Bake click.
        attributes.RespondToMouseDown(new GH_Canvas(), At(attributes, 40));
        attributes.RespondToMouseUp(new GH_Canvas(), At(attributes, 100));
        attributes.RespondToMouseUp(new GH_Canvas(), At(attributes, 40));
        Click(15);
        Assert.Equal((1, 1), (computes, bakes));
    }
}
