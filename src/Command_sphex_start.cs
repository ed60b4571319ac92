/*
 * Registers the Rhino command sphex_start. It sends "start" and the document to the inherited
 * forwarding helper, defines no context help page, and returns success.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

public class Command_sphex_start : BrirelioCommand
{
    public override string EnglishName
    {
        get { return "sphex_start"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
        excecute_named_command("start", doc);
        return Result.Success;
    }
}
