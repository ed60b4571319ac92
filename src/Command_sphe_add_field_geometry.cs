/*
 * Registers the Rhino command sphe_add_field_geometry. It passes "add_field_geometry" and the
 * active document to BrirelioCommand's helper, has a context help page, and reports success once
 * the forwarded call has returned.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

public class Command_sphe_add_field_geometry : BrirelioCommand
{
    public override string EnglishName
    {
        get { return "sphe_add_field_geometry"; }
    }
    protected override string CommandContextHelpUrl {
        get { return "https://docs.plugin.example/velviRix/Command%20Reference/Fields/sphe_add_field_geometry/"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
        excecute_named_command("add_field_geometry", doc);
        return Result.Success;
    }
}
