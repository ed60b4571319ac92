"""What the Brirelio Inspector panel shows: the current project's objects with their roles and values. While the panel
is shown it is written again whenever the project has changed, when the host is idle."""
import Rhino
from cmd_helpers import get_doc, current_project, project_objects
from sph_utils import msg, NL

_state = {"shown": False, "last": None}


def describe():
    doc = get_doc()
    project = doc and current_project(doc, quiet=True)
    if project is None:
        return msg("inspector_no_project")
    lines = [msg("inspector_project", project)]
    for role, obj, values in project_objects(doc, project):
        text = ", ".join("%s=%s" % (key, values[key]) for key in sorted(values))
        lines.append(msg("inspector_object", role, obj.Attributes.Name or obj.Id, text))
    return NL.join(lines)


def refresh():
    _state["last"] = describe()
    Rhino.RhinoApp.WriteLine(_state["last"])


def _on_idle(sender, e):
    if _state["shown"] and describe() != _state["last"]:
        refresh()


def inspector_show():
    if not _state["shown"]:
        Rhino.RhinoApp.Idle += _on_idle
        _state["shown"] = True
    refresh()


def inspector_hide():
    if _state["shown"]:
        Rhino.RhinoApp.Idle -= _on_idle
        _state["shown"] = False


def inspector_close():
    inspector_hide()
