/*
 * Registers the Rhino command sphe_restore_input. It forwards "restore_input" and the open
 * document to BrirelioCommand's helper, has a context help page, and returns success once the
 * forwarded call has returned normally.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

public class Command_sphe_restore_input : BrirelioCommand
{
    public override string EnglishName
    {
        get { return "sphe_restore_input"; }
    }
    protected override string CommandContextHelpUrl {
        get { return "https://docs.plugin.example/velviRix/Command%20Reference/Utilities/sphe_restore_input/"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
        excecute_named_command("restore_input", doc);
        return Result.Success;
    }
}
