/*
 * Drives the plug-in's typed commands end to end through HostTest.Run, which feeds each prompt
 * answer to the command as one line of console input and returns what the command printed. Each
 * test builds its own state with the HostTest helpers Add, Project and SetKey. It then checks the
 * layers the commands create, named by paths such as p::meshes::env, the user strings on the
 * objects that were moved or added, and the document string velviRix.project, which names the
 * current project. Refusals are checked by their printed message and by the document staying
 * unchanged.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Xunit;

/// <summary>The sphe_ and sphex_ commands typed on the command line, through BrirelioCommand and PythonGlue.</summary>
public class CommandTests : HostTest
{
    public CommandTests(HostFixture host) : base(host) { }

    /// <summary>
    /// Numeric values are compared after double.Parse, while flags and text such as "10" or "False"
    /// are compared as the stored strings.
    /// </summary>
    static string Value(RhinoObject obj, string key) => obj.Attributes.GetUserString(key);

    [Fact]
    public void ProjectNewMovesTheEnvAndRefusesAnExistingName()
    {
        // Project adds a box named env and runs sphe_project_new with p and env, so the command is
        // expected to rename that object to sphe_env and move it onto p::meshes::env.
        Project();
        RhinoObject env = OnLayer("p::meshes::env").Single();
        Assert.Equal("sphe_env", env.Attributes.Name);
        Assert.Equal("p", Doc.Strings.GetValue("velviRix.project"));
        // A second project that uses the existing name p must be refused, and the env layer must
        // still hold one object, so the refused command moved nothing.
        Add("other");
        Assert.Contains("exists already", Run("sphe_project_new", "p", "other"));
        Assert.Single(OnLayer("p::meshes::env"));
    }

    [Fact]
    public void ProjectSelectMakesAProjectCurrentAndRefusesAnUnknownName()
    {
        Project();
        Add("env2");
        // sphe_project_new also makes the new project current, so after q is created the select of
        // p is a real change and not a no-op.
        Run("sphe_project_new", "q", "env2");
        Assert.Contains("Project p is the current project", Run("sphe_project_select", "p"));
        // The unknown name x is refused and leaves p as the current project.
        Assert.Contains("no project named x", Run("sphe_project_select", "x"));
        Assert.Equal("p", Doc.Strings.GetValue("velviRix.project"));
    }

    [Fact]
    public void AddCommandsWithoutAProjectSaySo()
    {
        Add("b");
        // Both the sphe_ and sphex_ add commands check for a project before touching the document.
        Assert.Contains("No current project", Run("sphe_add_boundary", "b"));
        Assert.Contains("No current project", Run("sphex_add_printing_plane", "0,0,0", "0,0,1"));
        // The total of 1 is the object b alone, so neither refused command created a layer or an
        // object.
        Assert.Equal(1, Doc.Layers.Count + Doc.Objects.Count);
    }

    [Fact]
    public void AddFieldPointAddsAValuedPointAndRefusesAnUnknownRole()
    {
        Project(density: true);
        // Project(density: true) added the point 1,2,3 with value 2.5 for the density role, which
        // lands on p::fields::density.
        RhinoObject point = OnLayer("p::fields::density").Single();
        Assert.Equal(new Point3d(1, 2, 3), ((Point)point.Geometry).Location);
        Assert.Equal(2.5, double.Parse(Value(point, "value")));
        // An unknown role and a non-numeric value are both refused, so the density point stays the
        // only Point in the document.
        Assert.Contains("Unknown field role color", Run("sphe_add_field_point", "color", "1", "0,0,0"));
        Assert.Contains("Not a valid answer", Run("sphe_add_field_point", "density", "much", "0,0,0"));
        Assert.Single(Doc.Objects.Where(o => o.Geometry is Point));
    }

    [Fact]
    public void AddFieldGeometryMovesObjectsWithTheirValue()
    {
        Project();
        Add("crv", new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0) }));
        // The three answers are the role, the value and the object name; the curve is moved onto
        // the role's layer and carries the value.
        Run("sphe_add_field_geometry", "thickness", "0.8", "crv");
        Assert.Equal(0.8, double.Parse(Value(OnLayer("p::fields::thickness").Single(), "value")));
    }

    [Fact]
    public void AddBoundaryTakesTheComponentDefaults()
    {
        Project();
        Add("b");
        // After the object name come the boundary's prompts, where an empty answer takes the
        // default; the one given answer, 2, becomes hull_thickness and the others keep defaults
        // such as front_back 10.
        Run("sphe_add_boundary", "b", "", "2", "", "", "", "", "");
        RhinoObject boundary = OnLayer("p::meshes::boundaries").Single();
        Assert.Equal("10", Value(boundary, "front_back"));
        Assert.Equal(2.0, double.Parse(Value(boundary, "hull_thickness")));
        Assert.Equal("False", Value(boundary, "hull_handle_naked_edges"));
        Assert.Equal("True", Value(boundary, "hull_normal_negative_only"));
    }

    [Fact]
    public void AddDfenvKeepsOneMesh()
    {
        Project();
        Add("d1");
        Add("d2");
        // A second dfenv replaces the first, so the layer ends up holding only d2.
        Run("sphe_add_dfenv", "d1");
        Run("sphe_add_dfenv", "d2");
        Assert.Equal("d2", OnLayer("p::meshes::dfenv").Single().Attributes.Name);
    }

    [Fact]
    public void AddCavityAsksFrontSpaceWithoutDefault()
    {
        Project();
        Add("c");
        // front_space has no default, so an empty answer is refused and nothing is added; the
        // answer Yes is then stored as the string True.
        Assert.Contains("No valid answer", Run("sphe_add_cavity", "c", ""));
        Assert.Empty(OnLayer("p::fields::cavity"));
        Run("sphe_add_cavity", "c", "Yes");
        Assert.Equal("True", Value(OnLayer("p::fields::cavity").Single(), "front_space"));
    }

    [Fact]
    public void AddDetailKeepsItsValues()
    {
        Project();
        Add("d");
        // Yes for subtract, empty answers for the two middle prompts, and 0.25 for blend_exponent.
        Run("sphe_add_detail", "d", "Yes", "", "", "0.25");
        RhinoObject detail = OnLayer("p::meshes::details").Single();
        Assert.Equal("True", Value(detail, "subtract"));
        Assert.Equal(0.25, double.Parse(Value(detail, "blend_exponent")));
    }

    [Fact]
    public void SetApiKeyRefusesAnEmptyKeyAndAccountNeedsOne()
    {
        // No project is needed here, and HostTest's constructor deleted the saved settings folder,
        // so the test starts with no key. The empty key is refused, so sphe_account still has none
        // to send.
        Assert.Contains("An empty API key is refused", Run("sphe_set_api_key", ""));
        Assert.Contains("No API key is set", Run("sphe_account"));
        // Once a key is saved, sphe_account asks the local test server and reports zero
        // computations.
        Assert.Contains("The API key is saved", Run("sphe_set_api_key", "abcdef"));
        Assert.Contains("computations: 0", Run("sphe_account"));
    }

    [Fact]
    public void AboutHelpAndExamplesPrintTheirText()
    {
        Assert.Contains("velviRix version 1.0.0", Run("sphe_about"));
        Assert.Contains("https://docs.plugin.example/velviRix/", Run("sphe_help"));
        Assert.Contains("Examples are in the documentation: https://docs.plugin.example/velviRix/", Run("_sphe_examples"));
    }

    [Fact]
    public void StartShowsTheFirstSteps()
    {
        string printed = Run("sphex_start");
        Assert.Contains("No API key is set yet", printed);
        Assert.Contains("answers", printed);
        // With VELVIRIX_API_URL pointed at an address where nothing listens, sphex_start reports
        // that the server does not answer. HostTest's constructor sets the URL back for the next
        // test.
        Environment.SetEnvironmentVariable("VELVIRIX_API_URL", "http://127.0.0.1:9");
        Assert.Contains("does not answer", Run("sphex_start"));
    }

    [Fact]
    public void ConnectionAndInfillGeometryGoToTheirRoles()
    {
        Project();
        Add("c");
        Add("i");
        Run("sphex_add_connection_geometry", "c");
        Run("sphex_add_infill_geometry", "i");
        Assert.Single(OnLayer("p::meshes::connections"));
        Assert.Single(OnLayer("p::meshes::infill"));
    }

    [Fact]
    public void PrintingPlaneTakesAPointAndANormal()
    {
        Project();
        // A zero normal is refused before anything is added. The accepted normal is stored with
        // one decimal place per component.
        Assert.Contains("zero vector", Run("sphex_add_printing_plane", "1,1,0", "0,0,0"));
        Run("sphex_add_printing_plane", "1,1,0", "0,0,1");
        Assert.Equal("0.0,0.0,1.0", Value(OnLayer("p::meshes::printing_plane").Single(), "normal"));
    }

    [Fact]
    public void VolcanoModifierIsABoundaryWithFixedValues()
    {
        Project();
        Add("v");
        // The volcano modifier goes onto the boundaries layer with fixed values, front_back 0
        // where a plain boundary defaults to 10.
        Run("sphex_add_volcano_modifier", "v");
        RhinoObject volcano = OnLayer("p::meshes::boundaries").Single();
        Assert.Equal("0", Value(volcano, "front_back"));
        Assert.Equal(1.5, double.Parse(Value(volcano, "hull_thickness")));
        Assert.Equal(0.5, double.Parse(Value(volcano, "blend_exponent")));
    }

    [Fact]
    public void FixSingleSurfaceDropsDegenerateFaces()
    {
        Mesh mesh = Box();
        // Box has six quads; both added faces repeat a vertex index, (0,1,1) and (2,3,2,4), so the
        // command reports 2 dropped and the mesh read back by Id has 6 faces again.
        mesh.Faces.AddFace(0, 1, 1);
        mesh.Faces.AddFace(2, 3, 2, 4);
        RhinoObject single = Add("single", mesh);
        Assert.Contains("2 degenerate faces dropped from single", Run("sphex_fix_single_surface", "single"));
        Assert.Equal(6, ((Mesh)Doc.Objects.Find(single.Id).Geometry).Faces.Count);
    }

    [Fact]
    public void ResetTweaksBringsBackTheDefaults()
    {
        Project();
        // Stores a tweak of drt 0.9 for project p; the reset writes JSON with the default 0.4,
        // serialized without a space after the colon.
        Doc.Strings.SetString("velviRix.tweaks.p", "{\"drt\": 0.9}");
        Assert.Contains("back to their defaults", Run("sphex_reset_tweaks"));
        Assert.Contains("\"drt\":0.4", Doc.Strings.GetValue("velviRix.tweaks.p"));
    }

    [Fact]
    public void TangentCurveToVectorFieldAddsPointsWithTangents()
    {
        Project();
        Add("crv", new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 4, 0) }));
        // The polyline has three vertices. A count of 1 is too small, a name that picks no curve
        // is refused, and 3 gives one point per vertex.
        Assert.Contains("too small", Run("sphex_tangent_curve2vector_field", "crv", "1"));
        Assert.Contains("No object of that kind", Run("sphex_tangent_curve2vector_field", "env", "3"));
        Run("sphex_tangent_curve2vector_field", "crv", "3");
        var points = OnLayer("p::fields::flow_direction");
        Assert.Equal(new[] { "0,0,0", "4,0,0", "4,4,0" }, points.Select(o => ((Point)o.Geometry).Location.ToString()));
        // The first tangent runs along +X toward (4,0,0) and the last along +Y from (4,0,0) to
        // (4,4,0).
        Assert.Equal("1.0,0.0,0.0", Value(points[0], "vector"));
        Assert.Equal("0.0,1.0,0.0", Value(points[2], "vector"));
    }

    [Fact]
    public void InspectorPanelShowsTheProjectAndRefreshesWhileShown()
    {
        Project();
        var id = new Guid("1E7780CA-F004-4AE7-B918-19E68BF7C7C8");
        // sphe_inspector prints the project listing once and leaves the panel with this id open.
        Assert.Contains("- env: sphe_env", Run("sphe_inspector"));
        Assert.Contains(id, Panels.GetOpenPanelIds());
        Add("b");
        Run("sphe_add_boundary", "b", "", "", "", "", "", "", "");
        // While the panel is open, the next idle event prints the listing with the new boundary; a
        // second idle with nothing changed prints nothing.
        Assert.Contains("- boundary: b", Printed(RhinoApp.RaiseIdle));
        Assert.Equal("", Printed(RhinoApp.RaiseIdle));
        // The panel's restart button reprints the listing, starting with the header for project p.
        var panel = (Eto.Forms.Panel)Panels.GetPanel(id, Doc.RuntimeSerialNumber);
        Assert.Contains("Brirelio Inspector: project p", Printed(() =>
            panel.Children.OfType<Eto.Forms.Button>().Single(b => b.Text == "Restart Brirelio Inspector").PerformClick()));
        // After the panel is closed, idle events print nothing even though the project changes.
        Panels.ClosePanel(id);
        Run("sphe_add_field_point", "density", "1", "0,0,0");
        Assert.Equal("", Printed(RhinoApp.RaiseIdle));
    }
}
