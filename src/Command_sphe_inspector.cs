/*
 * Registers the Rhino command sphe_inspector. It forwards "inspector" and the open document
 * through the inherited helper, supplies context help, and reports success whenever the forwarded
 * call returns without an exception.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

public class Command_sphe_inspector : BrirelioCommand
{
    public override string EnglishName
    {
        get { return "sphe_inspector"; }
    }
    protected override string CommandContextHelpUrl {
        get { return "https://docs.plugin.example/velviRix/Command%20Reference/Utilities/sphe_inspector/"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
        excecute_named_command("inspector", doc);
        return Result.Success;
    }
}
