"""The sphe_ commands. Each prints what it did; a wrong or missing answer gives a message and changes nothing."""
import System
import Rhino
import api_helpers
import version
import design_gui
import rhino_client
import generate_project_from_input
from cmd_helpers import *
from sph_utils import msg, say

DOCS_URL = "https://docs.plugin.example/velviRix/"
INSPECTOR_ID = System.Guid("1E7780CA-F004-4AE7-B918-19E68BF7C7C8")


def cmd_project_new():
    doc = get_doc()
    name = ask_string("prompt_project_name")
    if name is None:
        return
    if project_exists(doc, name):
        say("project_exists", name)
        return
    env = ask_objects("select_env", design_gui.MESH, one=True)
    if env is None:
        return
    assign(doc, env, name, design_gui.role("env"), {}, "sphe_env")
    set_current_project(doc, name)
    say("project_created", name)


def cmd_project_select():
    doc = get_doc()
    name = ask_string("prompt_project_name")
    if name is None:
        return
    if not project_exists(doc, name):
        say("project_unknown", name)
        return
    set_current_project(doc, name)
    say("project_selected", name)


def _ask_field_role():
    name = ask_string("prompt_field_role")
    if name is None:
        return None
    if name not in design_gui.FIELD_ROLES:
        say("field_role_unknown", name, ", ".join(design_gui.FIELD_ROLES))
        return None
    return design_gui.role(name)


def _field_answers():
    """(project, role, value) of the field commands, or None."""
    doc = get_doc()
    project = current_project(doc)
    if project is None:
        return None
    role = _ask_field_role()
    if role is None:
        return None
    value = ask_number("value_value")
    return None if value is None else (doc, project, role, value)


def cmd_add_field_point():
    answers = _field_answers()
    point = answers and ask_point("prompt_point")
    if point is None:
        return
    doc, project, role, value = answers
    add_to_role(doc, Rhino.Geometry.Point(point), project, role, {"value": value})
    say("field_point_added", role["name"], point, value)


def cmd_add_field_geometry():
    answers = _field_answers()
    objects = answers and ask_objects("select_field_geometry", design_gui.FIELD_GEOMETRY)
    if objects is None:
        return
    doc, project, role, value = answers
    for obj in objects:
        assign(doc, obj, project, role, {"value": value})
    say("objects_added", len(objects), role["name"], project)


def cmd_add_boundary():
    add_role_objects("boundary")


def cmd_add_dfenv():
    add_role_objects("dfenv")


def cmd_add_cavity():
    add_role_objects("cavity")


def cmd_add_detail():
    add_role_objects("detail")


def cmd_compute():
    import tweaks_dialog
    doc = get_doc()
    project = current_project(doc)
    if project is None:
        return
    tweaks = tweaks_dialog.get_tweaks(doc, project)
    outputs = ask_string("prompt_outputs", tweaks["outputs"])
    if outputs is None:
        return
    drt = ask_number("prompt_drt", tweaks["drt"])
    if drt is None:
        return
    tweaks["outputs"], tweaks["drt"] = outputs, drt
    tweaks_dialog.set_tweaks(doc, project, tweaks)
    infos = generate_project_from_input.generate(doc, project, tweaks)
    if infos is None:
        say("project_without_env", project)
        return
    say("computing")
    result = rhino_client.compute(infos[0], infos[1], infos[2], outputs)
    _show_result(doc, project, tweaks["part"], result)


def _show_result(doc, project, part, result):
    if result.get("error"):
        say("compute_failed", result["error"])
        return
    add_results(doc, project, part, result["meshes"])
    Rhino.RhinoApp.WriteLine(result["output"])
    if result.get("warning"):
        say("server_warning", result["warning"])


def _kept(project, what):
    data = rhino_client.kept(project, what)
    if data is None:
        say("nothing_kept", what, project)
    return data


def cmd_restore_input():
    doc = get_doc()
    project = current_project(doc)
    sent = project and _kept(project, "input")
    if not sent:
        return
    count = 0
    for role in design_gui.ROLES:
        data = sent[role["info"]].get(role["key"])
        for geometry, values in _restored(role, data):
            add_to_role(doc, geometry, project, role, values, "sphe_env" if role["name"] == "env" else None)
            count += 1
    say("input_restored", count, project)


def _restored(role, data):
    """(geometry, values) pairs of one role's sent data."""
    if not data:
        return []
    shape = role["shape"]
    if shape == "one":
        return [(rhino_client.wire_to_mesh(data), {})]
    if shape == "meshes":
        return [(rhino_client.wire_to_mesh(mesh), {}) for mesh in data]
    if shape == "items":
        return [(rhino_client.wire_to_mesh(item["mesh"]), item) for item in data]
    key = role["values"][0][0]
    return [(Rhino.Geometry.Point(Rhino.Geometry.Point3d(*p)), {key: v}) for field in data
            for p, v in zip(field["points"], field["values"])]


def cmd_restore_output():
    doc = get_doc()
    project = current_project(doc)
    answer = project and _kept(project, "output")
    if not answer:
        return
    sent = rhino_client.kept(project, "input") or {"project_info": {}}
    _show_result(doc, project, sent["project_info"].get("part", "part_name"), rhino_client.decode(answer))


def cmd_account():
    if not api_helpers.get_api_key():
        say("no_api_key")
        return
    status, answer = api_helpers.request("GET", "/account")
    if status != 200:
        say("account_failed", status, answer.get("error", ""))
        return
    for key in sorted(answer):
        say("account_line", key, answer[key])


def cmd_set_api_key():
    key = ask_string("prompt_api_key")
    if not key:
        say("api_key_empty")
        return
    api_helpers.set_api_key(key)
    say("api_key_set")


def cmd_inspector():
    import object_editor
    Rhino.UI.Panels.OpenPanel(INSPECTOR_ID)
    object_editor.refresh()


def _open_docs(key):
    say(key, DOCS_URL)
    try:
        System.Diagnostics.Process.Start(DOCS_URL)
    except Exception:
        say("docs_not_opened")


def cmd_examples():
    _open_docs("examples")


def cmd_help():
    _open_docs("help")


def cmd_about():
    say("about", version.NAME, version.VERSION)
