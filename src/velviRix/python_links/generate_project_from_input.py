"""Reads a project's role layers into project_info, single_info and solid_info, with the keys the Grasshopper
components use."""
import Rhino
import design_gui


def role_objects(doc, project, role):
    """The objects on the role's layer under the project."""
    index = doc.Layers.FindByFullPath(project + "::" + role["layer"], -1)
    if index < 0:
        return []
    return list(doc.Objects.FindByLayer(doc.Layers[index]))


def read_values(obj, role):
    """The role's values kept in the object's user strings, typed."""
    values = {}
    for key, kind, default in role["values"]:
        text = obj.Attributes.GetUserString(key)
        values[key] = design_gui.from_text(kind, text) if text is not None else default
    return values


def field_points(geometry):
    """A field object's points: a point, or the vertices of a mesh or a polyline curve."""
    if isinstance(geometry, Rhino.Geometry.Point):
        return [geometry.Location]
    if isinstance(geometry, Rhino.Geometry.Mesh):
        return [Rhino.Geometry.Point3d(v.X, v.Y, v.Z) for v in geometry.Vertices]
    return [geometry.Point(i) for i in range(geometry.PointCount)]


def role_data(doc, project, role):
    objects = role_objects(doc, project, role)
    shape = role["shape"]
    if shape == "one":
        return objects[0].Geometry if objects else None
    if shape == "meshes":
        return [obj.Geometry for obj in objects]
    if shape == "items":
        items = []
        for obj in objects:
            item = read_values(obj, role)
            item["mesh"] = obj.Geometry
            items.append(item)
        return items
    value_key = role["values"][0][0]
    points, values = [], []
    for obj in objects:
        value = read_values(obj, role)[value_key]
        for point in field_points(obj.Geometry):
            points.append(point)
            values.append(value)
    return [{"points": points, "values": values}] if points else []


def generate(doc, project, tweaks):
    """(project_info, single_info, solid_info) of the project, or None where it has no env mesh."""
    project_info = {"name": project, "drt": tweaks["drt"], "random_seed": tweaks["random_seed"],
                    "max_time": tweaks["max_time"], "part": tweaks["part"]}
    single_info = {"reduction": tweaks["reduction_single"], "color": tweaks["color"]}
    solid_info = {"reduction": tweaks["reduction_solid"], "color": tweaks["color"],
                  "z_thickness_factor": tweaks["z_thickness_factor"]}
    infos = {"single_info": single_info, "solid_info": solid_info}
    for role in design_gui.ROLES:
        data = role_data(doc, project, role)
        if data is not None:
            infos[role["info"]][role["key"]] = data
    if "env" not in single_info:
        return None
    return project_info, single_info, solid_info
