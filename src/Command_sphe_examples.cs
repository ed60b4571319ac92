/*
 * Registers the Rhino command sphe_examples. It forwards "examples" with the active document to
 * the inherited helper, supplies a context help page, and reports success once that call returns
 * without throwing.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

public class Command_sphe_examples : BrirelioCommand
{
    public override string EnglishName
    {
        get { return "sphe_examples"; }
    }
    protected override string CommandContextHelpUrl {
        get { return "https://docs.plugin.example/velviRix/Command%20Reference/Utilities/sphe_examples/"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
        excecute_named_command("examples", doc);
        return Result.Success;
    }
}
