#!/usr/bin/env python3
"""Stand-in for the Brirelio compute server (python3 standard library only), listening on 127.0.0.1.

Computing adaptive minimal surfaces is beyond a stand-in, so every requested output is a mesh computed from the
envelope mesh it was sent: single is the envelope, solid the envelope pushed out along its vertex normals by half
the DRT, labyrinth_front pushed in by half the DRT, halfspace_front pushed out by the DRT; vertices are coloured by
height when color is not 0. It counts computations per API key for GET /account. No key gives 401.

Usage: python3 brirelio_server.py [port]   (port 0 picks a free one; the port is printed)
"""
import base64, json, math, struct, sys, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

OUTPUTS = {"0": ("single", 0.0), "1": ("solid", 0.5), "2": ("labyrinth_front", -0.5), "3": ("halfspace_front", 1.0)}
computations = {}


def vertex_normals(vertices, faces):
    normals = [[0.0, 0.0, 0.0] for _ in vertices]
    for a, b, c in faces:
        u = [vertices[b][i] - vertices[a][i] for i in range(3)]
        v = [vertices[c][i] - vertices[a][i] for i in range(3)]
        n = [u[1] * v[2] - u[2] * v[1], u[2] * v[0] - u[0] * v[2], u[0] * v[1] - u[1] * v[0]]
        for k in (a, b, c):
            normals[k] = [normals[k][i] + n[i] for i in range(3)]
    return [[x / (math.sqrt(sum(y * y for y in n)) or 1.0) for x in n] for n in normals]


def encode(vertices, faces, colored):
    """The answer's mesh: base64 of raw deflate of float32 xyz, int32 triangle indices and RGB bytes."""
    zs = [v[2] for v in vertices]
    low, span = min(zs), (max(zs) - min(zs)) or 1.0
    colors = b"".join(bytes([int(255 * (z - low) / span), 64, 255 - int(255 * (z - low) / span)]) for z in zs) if colored else b""
    raw = struct.pack("<%df" % (3 * len(vertices)), *[x for v in vertices for x in v])
    raw += struct.pack("<%di" % (3 * len(faces)), *[i for f in faces for i in f]) + colors
    packer = zlib.compressobj(9, zlib.DEFLATED, -15)
    data = base64.b64encode(packer.compress(raw) + packer.flush()).decode()
    return {"data": data, "floats": 3 * len(vertices), "ints": 3 * len(faces), "bytes": len(colors), "color_length": 3}


def compute(request):
    project, single, solid = request.get("project_info", {}), request.get("single_info", {}), request.get("solid_info", {})
    env = single.get("env")
    if not env or not env.get("vertices") or not env.get("faces"):
        raise ValueError("single_info.env (a mesh with vertices and faces) is required")
    flat, index = env["vertices"], env["faces"]
    vertices = [flat[i:i + 3] for i in range(0, len(flat), 3)]
    faces = [index[i:i + 3] for i in range(0, len(index), 3)]
    normals = vertex_normals(vertices, faces)
    drt = float(project.get("drt", 0.4))
    meshes = {}
    for digit in sorted(set(str(request.get("outputs", "0"))) & set(OUTPUTS)):
        key, factor = OUTPUTS[digit]
        moved = [[v[i] + factor * drt * n[i] for i in range(3)] for v, n in zip(vertices, normals)]
        color = (solid if key == "solid" else single).get("color", 0)
        meshes[key] = encode(moved, faces, bool(color))
    fields = sum(len(f.get("points", [])) for f in single.get("density", []))
    output = ("Brirelio stand-in: project %s part %s, env %d vertices %d triangles, %d density points, "
              "%d boundaries, %d details, %d cavities, drt %g; outputs %s") % (
        project.get("name"), project.get("part"), len(vertices), len(faces), fields, len(solid.get("boundaries", [])),
        len(solid.get("details", [])), len(single.get("cavities", [])), drt, ", ".join(sorted(meshes)) or "none")
    answer = {"output": output, "meshes": meshes}
    if not meshes:
        answer["warning"] = "no known output was requested"
    return answer


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body):
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def key(self):
        key = self.headers.get("X-Api-Key")
        if not key:
            self.answer(401, {"error": "an API key is required (header X-Api-Key)"})
        return key

    def do_GET(self):
        if self.path != "/account":
            return self.answer(404, {"error": "unknown path " + self.path})
        key = self.key()
        if key:
            self.answer(200, {"key": key[:4] + "...", "computations": computations.get(key, 0)})

    def do_POST(self):
        if self.path != "/compute":
            return self.answer(404, {"error": "unknown path " + self.path})
        key = self.key()
        if not key:
            return
        try:
            request = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))))
            answer = compute(request)
        except (ValueError, TypeError, KeyError, IndexError) as e:
            return self.answer(400, {"error": str(e)})
        computations[key] = computations.get(key, 0) + 1
        self.answer(200, answer)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 0), Handler)
    print("Brirelio stand-in listening on http://127.0.0.1:%d" % server.server_port, flush=True)
    server.serve_forever()
