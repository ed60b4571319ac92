"""The settings file (API key), the server address and the HTTP and JSON helpers."""
import clr
clr.AddReference("System.Web.Extensions")
import System
from System.Web.Script.Serialization import JavaScriptSerializer
import sph_utils

DEFAULT_URL = "https://api.brirelio.plugin.example"


def app_folder(*parts):
    """The plug-in's folder in the user's application data (made on demand), or a path inside it."""
    folder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "velviRix")
    System.IO.Directory.CreateDirectory(folder)
    return System.IO.Path.Combine(folder, *parts) if parts else folder


def _serializer():
    serializer = JavaScriptSerializer()
    serializer.MaxJsonLength = System.Int32.MaxValue
    return serializer


def to_net(value):
    if isinstance(value, dict):
        result = System.Collections.Generic.Dictionary[str, object]()
        for key in value:
            result[str(key)] = to_net(value[key])
        return result
    if isinstance(value, (list, tuple)):
        result = System.Collections.Generic.List[object]()
        for item in value:
            result.Add(to_net(item))
        return result
    return value


def to_python(value):
    if isinstance(value, System.Collections.IDictionary):
        return dict((str(key), to_python(value[key])) for key in value.Keys)
    if isinstance(value, System.Decimal):
        return System.Convert.ToDouble(value)
    if isinstance(value, System.Collections.IList):
        return [to_python(item) for item in value]
    return value


def to_json(value):
    return _serializer().Serialize(to_net(value))


def from_json(text):
    return to_python(_serializer().DeserializeObject(text))


def read_json(path):
    """A JSON file's content, or None where there is no such file."""
    if not System.IO.File.Exists(path):
        return None
    return from_json(System.IO.File.ReadAllText(path))


def write_json(path, value):
    System.IO.File.WriteAllText(path, to_json(value))


def load_settings():
    return read_json(app_folder("settings.json")) or {}


def get_api_key():
    return load_settings().get("api_key") or None


def set_api_key(key):
    settings = load_settings()
    settings["api_key"] = key
    write_json(app_folder("settings.json"), settings)


def server_url():
    return (System.Environment.GetEnvironmentVariable("VELVIRIX_API_URL") or DEFAULT_URL).rstrip("/")


def request(method, path, body=None):
    """Sends a request to the server; returns (status, answer). An unreachable server gives status 0."""
    client = System.Net.WebClient()
    client.Encoding = System.Text.Encoding.UTF8
    client.Headers.Add("Content-Type", "application/json")
    key = get_api_key()
    if key:
        client.Headers.Add("X-Api-Key", key)
    url = server_url() + path
    try:
        if body is None:
            text = client.DownloadString(url)
        else:
            text = client.UploadString(url, method, to_json(body))
        return 200, from_json(text)
    except System.Net.WebException as e:
        if e.Response is None:
            return 0, {"error": sph_utils.msg("server_unreachable", url, e.Message)}
        text = System.IO.StreamReader(e.Response.GetResponseStream()).ReadToEnd()
        try:
            answer = from_json(text)
        except Exception:
            answer = {"error": text}
        return int(e.Response.StatusCode), answer
