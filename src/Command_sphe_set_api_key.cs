/*
 * Registers the Rhino command sphe_set_api_key. It hands "set_api_key" and the current document to
 * BrirelioCommand's forwarding helper, has a context help page, and returns success after the
 * forwarded call returns.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

public class Command_sphe_set_api_key : BrirelioCommand
{
    public override string EnglishName
    {
        get { return "sphe_set_api_key"; }
    }
    protected override string CommandContextHelpUrl {
        get { return "https://docs.plugin.example/velviRix/Command%20Reference/Utilities/sphe_set_api_key/"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
        excecute_named_command("set_api_key", doc);
        return Result.Success;
    }
}
