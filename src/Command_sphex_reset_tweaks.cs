/*
 * Registers the Rhino command sphex_reset_tweaks. It forwards "reset_tweaks" and the document to
 * BrirelioCommand's helper, has no context help page, and returns success.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

public class Command_sphex_reset_tweaks : BrirelioCommand
{
    public override string EnglishName
    {
        get { return "sphex_reset_tweaks"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
        excecute_named_command("reset_tweaks", doc);
        return Result.Success;
    }
}
