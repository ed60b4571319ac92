/*
 * Registers the Rhino command sphex_add_connection_geometry. It forwards "add_connection_geometry"
 * and the document to the inherited helper, defines no context help page, and returns success.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

public class Command_sphex_add_connection_geometry : BrirelioCommand
{
    public override string EnglishName
    {
        get { return "sphex_add_connection_geometry"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
        excecute_named_command("add_connection_geometry", doc);
        return Result.Success;
    }
}
