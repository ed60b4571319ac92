"""What the commands share: the current project (kept in the document's strings), layers made on demand, prompts
through RhinoGet, object selection, assigning objects to a role with its values, and adding result meshes.
A prompt helper returns None where the answer is cancelled or missing; it has said why."""
import scriptcontext
import Rhino
from Rhino.Commands import Result
from Rhino.Input import RhinoGet
import design_gui
from generate_project_from_input import role_objects, read_values
from sph_utils import msg, say

PROJECT_KEY = "velviRix.project"


def get_doc():
    return scriptcontext.doc or Rhino.RhinoDoc.ActiveDoc


def project_exists(doc, name):
    return doc.Layers.FindByFullPath(name, -1) >= 0


def current_project(doc, quiet=False):
    """The current project's name; None, and a message, where there is none."""
    name = doc.Strings.GetValue(PROJECT_KEY)
    if name and project_exists(doc, name):
        return name
    if not quiet:
        say("no_project")
    return None


def set_current_project(doc, name):
    doc.Strings.SetString(PROJECT_KEY, name)


def layer_index(doc, path):
    """The index of the layer at the full path, made with its parents where missing."""
    index = doc.Layers.FindByFullPath(path, -1)
    if index >= 0:
        return index
    parent, sep, name = path.rpartition("::")
    layer = Rhino.DocObjects.Layer()
    layer.Name = name
    if parent:
        layer.ParentLayerId = doc.Layers[layer_index(doc, parent)].Id
    return doc.Layers.Add(layer)


def _prompt(key, default):
    return msg(key) + (" <%s>" % default if default is not None else "")


def _answer(result, value, default):
    if result == Result.Success:
        return value
    if result == Result.Nothing and default is not None:
        return default
    if result != Result.Cancel:
        say("answer_missing")
    return None


def ask_string(prompt, default=None):
    result, value = RhinoGet.GetString(_prompt(prompt, default), True, default or "")
    return _answer(result, value, default)


def ask_number(prompt, default=None):
    result, value = RhinoGet.GetNumber(_prompt(prompt, default), True, default if default is not None else 0.0)
    return _answer(result, value, default)


def ask_integer(prompt, default=None):
    result, value = RhinoGet.GetInteger(_prompt(prompt, default), True, default if default is not None else 0)
    return _answer(result, value, default)


def ask_bool(prompt, default=None):
    result, value = RhinoGet.GetBool(_prompt(prompt, default), True, "No", "Yes", bool(default))
    return _answer(result, value, default)


def ask_point(prompt):
    result, value = RhinoGet.GetPoint(msg(prompt), True)
    return _answer(result, value, None)


def ask_vector(prompt, default=None):
    point = ask_point(prompt)
    return None if point is None else Rhino.Geometry.Vector3d(point.X, point.Y, point.Z)


def ask_objects(prompt, geometry, one=False):
    """The selected objects (a list; one object where one is True)."""
    if one:
        result, ref = RhinoGet.GetOneObject(msg(prompt), True, geometry)
        refs = [ref] if ref is not None else []
    else:
        result, refs = RhinoGet.GetMultipleObjects(msg(prompt), True, geometry)
    objects = _answer(result, [r.Object() for r in (refs or [])], None)
    return (objects[0] if one else objects) if objects else None


ASK = {"text": ask_string, "number": ask_number, "bool": ask_bool, "vector": ask_vector}


def ask_values(role, fixed=None):
    """The role's values: each asked with its default, except those given in fixed."""
    values = dict(fixed or {})
    for key, kind, default in role["values"]:
        if key in values:
            continue
        value = ASK[kind]("value_" + key, default)
        if value is None:
            return None
        values[key] = value
    return values


def assign(doc, obj, project, role, values, name=None):
    """Moves the object to the role's layer under the project, with the role's values as user strings."""
    attributes = obj.Attributes.Duplicate()
    attributes.LayerIndex = layer_index(doc, project + "::" + role["layer"])
    for key, kind, default in role["values"]:
        attributes.SetUserString(key, design_gui.to_text(kind, values[key]))
    if name:
        attributes.Name = name
    doc.Objects.ModifyAttributes(obj, attributes, True)


def add_to_role(doc, geometry, project, role, values, name=None):
    """Adds new geometry to the role, as assign does for an existing object."""
    obj = doc.Objects.Find(doc.Objects.Add(geometry, Rhino.DocObjects.ObjectAttributes()))
    assign(doc, obj, project, role, values, name)
    return obj


def add_role_objects(role_name, fixed=None):
    """The add commands: selected objects (one where the role holds one) go to the role with its values."""
    doc = get_doc()
    project = current_project(doc)
    if project is None:
        return
    role = design_gui.role(role_name)
    one = role["shape"] == "one"
    objects = ask_objects("select_" + role_name, role["geometry"], one)
    if objects is None:
        return
    objects = [objects] if one else objects
    values = ask_values(role, fixed)
    if values is None:
        return
    if one:
        for old in role_objects(doc, project, role):
            attributes = old.Attributes.Duplicate()
            attributes.LayerIndex = layer_index(doc, project)
            doc.Objects.ModifyAttributes(old, attributes, True)
    for obj in objects:
        assign(doc, obj, project, role, values)
    say("objects_added", len(objects), role_name, project)


def project_objects(doc, project):
    """(role name, object, values) of every object on the project's role layers."""
    return [(role["name"], obj, read_values(obj, role)) for role in design_gui.ROLES
            for obj in role_objects(doc, project, role)]


def add_results(doc, project, part, meshes):
    """Adds result meshes to <project>::results::<part>, each named by its key."""
    index = layer_index(doc, "%s::results::%s" % (project, part))
    for key in sorted(meshes):
        attributes = Rhino.DocObjects.ObjectAttributes()
        attributes.LayerIndex = index
        attributes.Name = key
        doc.Objects.AddMesh(meshes[key], attributes)
    say("results_added", len(meshes), doc.Layers[index].FullPath)
