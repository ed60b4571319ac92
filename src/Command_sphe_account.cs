/*
 * Registers the Rhino command sphe_account. It passes "account" and the current document to the
 * inherited forwarding helper, supplies a context help page, and reports success once the call
 * returns.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

public class Command_sphe_account : BrirelioCommand
{
    public override string EnglishName
    {
        get { return "sphe_account"; }
    }
    protected override string CommandContextHelpUrl {
        get { return "https://docs.plugin.example/velviRix/Command%20Reference/Utilities/sphe_account/"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
        excecute_named_command("account", doc);
        return Result.Success;
    }
}
