"""sphe_Compute's Compute and Bake: g["input_variable"] holds project_info, single_info and solid_info (DictionaryGoo),
outputs, blocking and the callbacks; g["output_variable"] receives output, warning or error and the meshes, which the
component's next solve shows. final_callback releases the component's buttons."""
import Rhino
import rhino_client
from cmd_helpers import add_results
from sph_utils import msg, say

RESULT_KEYS = ["output", "warning", "error"] + rhino_client.MESH_KEYS


def _clear(out, keys):
    for key in keys:
        if out.ContainsKey(key):
            out.Remove(key)


def compute(g):
    inp, out = g["input_variable"], g["output_variable"]
    info, final = inp["info_callback"], inp["final_callback"]
    infos = (inp["project_info"], inp["single_info"], inp["solid_info"], inp["outputs"])

    def done(result):
        _clear(out, RESULT_KEYS)
        for key in ["output", "warning", "error"]:
            if result.get(key):
                out[key] = result[key]
        for key, mesh in result.get("meshes", {}).items():
            out[key] = mesh
        final(result.get("error") or msg("compute_done"))

    if inp["blocking"]:
        info(msg("computing"))
        done(rhino_client.compute(*infos))
    else:
        rhino_client.compute_async(*(infos + (info, done)))


def bake(g):
    inp, out = g["input_variable"], g["output_variable"]
    project = inp["project_info"].Value
    meshes = dict((key, out[key]) for key in rhino_client.MESH_KEYS if out.ContainsKey(key))
    _clear(out, ["warning", "error"])
    if meshes:
        add_results(Rhino.RhinoDoc.ActiveDoc, project["name"], project["part"], meshes)
    else:
        out["warning"] = msg("nothing_to_bake")
        say("nothing_to_bake")
    inp["final_callback"](msg("bake_done"))
