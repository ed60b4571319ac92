"""The project roles: each role's layer under the project, its geometry and its values with the components' defaults,
and where generate_project_from_input sends it."""
import Rhino

ObjectType = Rhino.DocObjects.ObjectType
MESH = ObjectType.Mesh
FIELD_GEOMETRY = ObjectType.Point | ObjectType.Mesh | ObjectType.Curve
FIELD_ROLES = ["density", "thickness", "surface_bias"]

BOUNDARY_VALUES = [("front_back", "text", "10"), ("hull_thickness", "number", 0.0), ("target_thickness", "number", 1.0),
                   ("blend_distance", "number", 1.0), ("blend_exponent", "number", 0.5),
                   ("hull_handle_naked_edges", "bool", False), ("hull_normal_negative_only", "bool", True)]
DETAIL_VALUES = [("subtract", "bool", False), ("target_thickness", "number", 1.0), ("blend_distance", "number", 1.0),
                 ("blend_exponent", "number", 0.5)]


def _role(name, layer, geometry, values, info, key, shape):
    """shape: "one" mesh, "items" (meshes with their values), "meshes", or a "field" of points with values."""
    return {"name": name, "layer": layer, "geometry": geometry, "values": values, "info": info, "key": key, "shape": shape}


ROLES = [
    _role("env", "meshes::env", MESH, [], "single_info", "env", "one"),
    _role("dfenv", "meshes::dfenv", MESH, [], "single_info", "dfenv", "one"),
    _role("boundary", "meshes::boundaries", MESH, BOUNDARY_VALUES, "solid_info", "boundaries", "items"),
    _role("detail", "meshes::details", MESH, DETAIL_VALUES, "solid_info", "details", "items"),
    _role("cavity", "fields::cavity", MESH, [("front_space", "bool", None)], "single_info", "cavities", "items"),
    _role("density", "fields::density", FIELD_GEOMETRY, [("value", "number", None)], "single_info", "density", "field"),
    _role("thickness", "fields::thickness", FIELD_GEOMETRY, [("value", "number", None)], "solid_info", "thickness", "field"),
    _role("surface_bias", "fields::surface_bias", FIELD_GEOMETRY, [("value", "number", None)], "single_info", "surface_bias", "field"),
    _role("flow_direction", "fields::flow_direction", ObjectType.Point, [("vector", "vector", None)], "single_info", "flow_direction", "field"),
    _role("connection", "meshes::connections", MESH, [], "solid_info", "connections", "meshes"),
    _role("infill", "meshes::infill", MESH, [], "solid_info", "infill", "meshes"),
    _role("printing_plane", "meshes::printing_plane", ObjectType.Point, [("normal", "vector", None)], "single_info", "printing_plane", "field"),
]


def role(name):
    for r in ROLES:
        if r["name"] == name:
            return r
    return None


def to_text(kind, value):
    """A value as kept in an object's user strings."""
    if kind == "vector":
        x, y, z = (value.X, value.Y, value.Z) if hasattr(value, "X") else value
        return "%r,%r,%r" % (float(x), float(y), float(z))
    return str(value)


def from_text(kind, text):
    if kind == "number":
        return float(text)
    if kind == "bool":
        return text == "True"
    if kind == "vector":
        x, y, z = [float(part) for part in text.split(",")]
        return Rhino.Geometry.Vector3d(x, y, z)
    return text
