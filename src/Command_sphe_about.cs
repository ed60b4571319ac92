/*
 * Registers the Rhino command sphe_about. Running it forwards the name "about" and the open
 * document to BrirelioCommand's helper, and it always reports success once that call returns.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

public class Command_sphe_about : BrirelioCommand
{
    public override string EnglishName
    {
        get { return "sphe_about"; }
    }
    protected override string CommandContextHelpUrl {
        get { return "https://docs.plugin.example/velviRix/Command%20Reference/Utilities/sphe_about/"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
        excecute_named_command("about", doc);
        return Result.Success;
    }
}
