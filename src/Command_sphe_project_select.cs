/*
 * Registers the Rhino command sphe_project_select. It sends "project_select" with the current
 * document to the inherited helper, supplies a context help page, and reports success after that
 * call returns without an exception.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

public class Command_sphe_project_select : BrirelioCommand
{
    public override string EnglishName
    {
        get { return "sphe_project_select"; }
    }
    protected override string CommandContextHelpUrl {
        get { return "https://docs.plugin.example/velviRix/Command%20Reference/Project/sphe_project_select/"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
        excecute_named_command("project_select", doc);
        return Result.Success;
    }
}
