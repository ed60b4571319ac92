/*
 * Registers the Rhino command sphe_add_detail. It hands "add_detail" and the current document to
 * BrirelioCommand's forwarding helper, has a context help page, and returns success after the call
 * returns.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

public class Command_sphe_add_detail : BrirelioCommand
{
    public override string EnglishName
    {
        get { return "sphe_add_detail"; }
    }
    protected override string CommandContextHelpUrl {
        get { return "https://docs.plugin.example/velviRix/Command%20Reference/Modifiers/sphe_add_detail/"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
        excecute_named_command("add_detail", doc);
        return Result.Success;
    }
}
