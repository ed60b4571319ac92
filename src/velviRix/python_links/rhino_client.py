"""The compute request and its answer: the project's infos go to the server as JSON, the answer's meshes are decoded
with velviRix.GetMesh.Get. Blocking, or on a worker thread whose callbacks run through RhinoApp.InvokeOnUiThread.
Each project's last sent input and last answer are kept as files for the restore commands. Nothing here throws:
an error answer or an unreachable server ends as a result with "error"."""
import clr
clr.AddReference("velviRix")
import System
import Rhino
import velviRix
import api_helpers
from sph_utils import msg

MESH_KEYS = ["single", "solid", "labyrinth_front", "halfspace_front"]


def mesh_to_wire(mesh):
    vertices = []
    for v in mesh.Vertices:
        vertices.extend([float(v.X), float(v.Y), float(v.Z)])
    faces = []
    for f in mesh.Faces:
        faces.extend([f.A, f.B, f.C])
        if f.IsQuad:
            faces.extend([f.A, f.C, f.D])
    return {"vertices": vertices, "faces": faces}


def wire_to_mesh(data):
    mesh = Rhino.Geometry.Mesh()
    v = data["vertices"]
    for i in range(0, len(v), 3):
        mesh.Vertices.Add(v[i], v[i + 1], v[i + 2])
    f = data["faces"]
    for i in range(0, len(f), 3):
        mesh.Faces.AddFace(int(f[i]), int(f[i + 1]), int(f[i + 2]))
    return mesh


def to_wire(value):
    """A value as it goes on the wire: meshes, points, vectors and dictionaries (goo or not) become JSON values."""
    if isinstance(value, Rhino.Geometry.Mesh):
        return mesh_to_wire(value)
    if isinstance(value, (Rhino.Geometry.Point3d, Rhino.Geometry.Vector3d)):
        return [value.X, value.Y, value.Z]
    if isinstance(value, velviRix.DictionaryGoo):
        return to_wire(value.Value)
    if isinstance(value, dict):
        return dict((str(key), to_wire(item)) for key, item in value.items())
    if isinstance(value, System.Collections.IDictionary):
        return dict((str(key), to_wire(value[key])) for key in value.Keys)
    if isinstance(value, (list, tuple, System.Collections.IList)) and not isinstance(value, str):
        return [to_wire(item) for item in value]
    return value


def kept_file(project, what):
    return api_helpers.app_folder("%s.%s.json" % (project, what))


def kept(project, what):
    """The project's last sent "input" or last "output" answer, or None."""
    return api_helpers.read_json(kept_file(project, what))


def decode(answer):
    result = {"output": answer.get("output", ""), "warning": answer.get("warning"), "meshes": {}}
    for key, m in answer.get("meshes", {}).items():
        result["meshes"][key] = velviRix.GetMesh.Get(m["data"], int(m["floats"]), int(m["ints"]), int(m["bytes"]), int(m["color_length"]))
    return result


def compute(project_info, single_info, solid_info, outputs):
    """Sends one compute request and waits for it; returns {"output", "warning", "meshes"} or {"error"}."""
    try:
        body = {"project_info": to_wire(project_info), "single_info": to_wire(single_info),
                "solid_info": to_wire(solid_info), "outputs": str(outputs)}
        project = body["project_info"].get("name") or "project"
        api_helpers.write_json(kept_file(project, "input"), body)
        status, answer = api_helpers.request("POST", "/compute", body)
        if status != 200:
            return {"error": msg("compute_error", status, answer.get("error", ""))}
        api_helpers.write_json(kept_file(project, "output"), answer)
        return decode(answer)
    except Exception as e:
        return {"error": msg("compute_error", "-", e)}


def compute_async(project_info, single_info, solid_info, outputs, info_callback, final_callback):
    """Computes on a worker thread; info_callback and final_callback (with the result) run on the UI thread."""
    def on_ui_thread(callback, value):
        Rhino.RhinoApp.InvokeOnUiThread(System.Action[object](lambda v: callback(v)), value)

    def work():
        on_ui_thread(info_callback, msg("computing"))
        on_ui_thread(final_callback, compute(project_info, single_info, solid_info, outputs))
    thread = System.Threading.Thread(System.Threading.ThreadStart(work))
    thread.IsBackground = True
    thread.Start()
