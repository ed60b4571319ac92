/*
 * Registers the Rhino command sphe_project_new. It hands "project_new" and the active document to
 * BrirelioCommand's forwarding helper, has a context help page, and returns success once the
 * forwarded call has returned.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;


public class Command_sphe_project_new : BrirelioCommand
{
    public override string EnglishName
    {
        get { return "sphe_project_new"; }
    }
    protected override string CommandContextHelpUrl {
        get { return "https://docs.plugin.example/velviRix/Command%20Reference/Project/sphe_project_new/"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
        excecute_named_command("project_new", doc);
        return Result.Success;
    }
}
