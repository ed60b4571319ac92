"""The sphex_ commands."""
import Rhino
import design_gui
import onboarding_dialog
from cmd_helpers import *
from sph_utils import say


def cmd_start():
    onboarding_dialog.first_steps()


def cmd_add_connection_geometry():
    add_role_objects("connection")


def cmd_add_infill_geometry():
    add_role_objects("infill")


def cmd_add_volcano_modifier():
    """Boundaries with front_back "0" and hull_thickness 1.5; the other values at their defaults."""
    fixed = dict((key, default) for key, kind, default in design_gui.BOUNDARY_VALUES)
    fixed.update({"front_back": "0", "hull_thickness": 1.5})
    add_role_objects("boundary", fixed)


def cmd_add_printing_plane():
    doc = get_doc()
    project = current_project(doc)
    point = project and ask_point("prompt_point")
    normal = point and ask_vector("value_normal")
    if normal is None:
        return
    if normal.Length == 0:
        say("normal_zero")
        return
    add_to_role(doc, Rhino.Geometry.Point(point), project, design_gui.role("printing_plane"), {"normal": normal})
    say("printing_plane_added", point, normal)


def _degenerate(face):
    corners = [face.A, face.B, face.C] + ([face.D] if face.IsQuad else [])
    return len(set(corners)) < len(corners)


def cmd_fix_single_surface():
    doc = get_doc()
    obj = ask_objects("select_result_mesh", design_gui.MESH, one=True)
    if obj is None:
        return
    mesh = obj.Geometry.DuplicateMesh()
    faces = [i for i in range(mesh.Faces.Count) if _degenerate(mesh.Faces[i])]
    mesh.Faces.DeleteFaces(faces)
    doc.Objects.Replace(obj.Id, mesh)
    say("faces_dropped", len(faces), obj.Attributes.Name)


def cmd_reset_tweaks():
    import tweaks_dialog
    doc = get_doc()
    project = current_project(doc)
    if project is None:
        return
    tweaks_dialog.reset_tweaks(doc, project)
    say("tweaks_reset", project)


def cmd_tangent_curve2vector_field():
    """Points along a curve, each with the curve's tangent as its vector, on the flow_direction role."""
    doc = get_doc()
    project = current_project(doc)
    obj = project and ask_objects("select_curve", design_gui.ObjectType.Curve, one=True)
    count = obj and ask_integer("prompt_count")
    if count is None or obj is None:
        return
    if count < 2:
        say("count_too_small", count)
        return
    role = design_gui.role("flow_direction")
    curve = obj.Geometry
    for t in curve.DivideByCount(count - 1, True):
        add_to_role(doc, Rhino.Geometry.Point(curve.PointAt(t)), project, role, {"vector": curve.TangentAt(t)})
    say("vector_field_added", count, project)
