/*
 * Gives commands one helper that forwards a command name and document to
 * PythonGlue.Instance.execute_named_command.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

public abstract class BrirelioCommand : Command {

    public void excecute_named_command(string name, RhinoDoc doc)
    {
        velviRix.PythonGlue.Instance.execute_named_command(name, doc);
    }
}
