// Stand-in for RhinoCommon (Rhino cannot be had here): the application, its command line, the document with its
// layers, objects and strings, commands, plug-in loading and panels. Only what the plug-in's C# and Python call;
// the host-side members (LoadPlugIn, RunScript, RaiseIdle) are what the example host and the tests use to play Rhino.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
    public static class RhinoApp
    {
        static readonly ConcurrentQueue<Tuple<Delegate, object[]>> uiCalls = new ConcurrentQueue<Tuple<Delegate, object[]>>();

        public static event EventHandler Idle;

        public static void WriteLine(string message) => Console.Out.WriteLine(message);

        /// <summary>Queues a call for the UI thread; it runs when the host is next idle (RaiseIdle).</summary>
        public static void InvokeOnUiThread(Delegate method, params object[] args) => uiCalls.Enqueue(Tuple.Create(method, args));

        /// <summary>Host side: runs the queued UI-thread calls, then raises Idle.</summary>
        public static void RaiseIdle()
        {
            while (uiCalls.TryDequeue(out var call))
                call.Item1.DynamicInvoke(call.Item2);
            Idle?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>Runs a typed command line, as Rhino's command line does; false for an unknown or failed command.</summary>
        public static bool RunScript(string script, bool echo)
        {
            // The whole line is taken as one command name with its leading underscores and dashes
            // dropped, so options or a second command in the script make the name unknown, and a
            // dash does not switch the mode; Rhino's RunScript runs such macros, and a
            // dash-prefixed command there runs as RunMode.Scripted, while here every command runs
            // as RunMode.Interactive.
            string name = script.Trim().TrimStart('_', '-');
            Command command = Command.Find(name);
            if (command == null)
            {
                WriteLine("Unknown command: " + name);
                return false;
            }
            if (echo)
                WriteLine("Command: " + command.EnglishName);
            try
            {
                return command.Run(RhinoDoc.ActiveDoc) == Result.Success;
            }
            catch (Exception e)
            {
                WriteLine("Command " + command.EnglishName + " failed: " + (e.InnerException ?? e).Message);
                return false;
            }
        }
    }

    public class RhinoDoc
    {
        static uint serialNumbers;

        public static RhinoDoc ActiveDoc { get; set; }
        /// <summary>
        /// The template file name is ignored and the document always starts empty; RhinoCommon's
        /// Create builds the new document from the template when one is named.
        /// </summary>
        public static RhinoDoc Create(string modelTemplateFileName) => new RhinoDoc();

        RhinoDoc()
        {
            RuntimeSerialNumber = ++serialNumbers;
            Layers = new LayerTable(this);
            Objects = new ObjectTable(this);
            Strings = new StringTable();
        }

        public uint RuntimeSerialNumber { get; }
        public LayerTable Layers { get; }
        public ObjectTable Objects { get; }
        public StringTable Strings { get; }
    }
}

namespace Rhino.Commands
{
    public enum Result { Success, Cancel, Nothing, Failure, UnknownCommand }
    public enum RunMode { Interactive, Scripted }

    public abstract class Command
    {
        static readonly List<Command> registered = new List<Command>();

        public abstract string EnglishName { get; }
        protected virtual string CommandContextHelpUrl => "";
        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        /// <summary>
        /// Both flags are ignored and every registered command's English name is returned;
        /// RhinoCommon gives localised names when english is false.
        /// </summary>
        public static string[] GetCommandNames(bool english, bool loaded) => registered.Select(c => c.EnglishName).ToArray();

        internal static void Register(Command command) => registered.Add(command);
        internal static Command Find(string name) =>
            registered.LastOrDefault(c => string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase));
        internal Result Run(RhinoDoc doc) => RunCommand(doc, RunMode.Interactive);
    }
}

namespace Rhino.PlugIns
{
    public enum LoadReturnCode { Success, ErrorShowDialog, ErrorNoDialog }
    public enum LoadPlugInResult { Success, SuccessAlreadyLoaded, ErrorUnknown }

    public abstract class PlugIn
    {
        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;

        /// <summary>Loads a plug-in assembly as Rhino does: creates its PlugIn class, calls OnLoad, then creates
        /// and registers every command class it holds.</summary>
        public static LoadPlugInResult LoadPlugIn(string path, out Guid plugInId)
        {
            Assembly assembly = Assembly.LoadFrom(path);
            plugInId = assembly.GetCustomAttribute<System.Runtime.InteropServices.GuidAttribute>() is var id && id != null
                ? new Guid(id.Value) : Guid.Empty;
            Type[] types = assembly.GetTypes().Where(t => !t.IsAbstract).ToArray();
            PlugIn plugIn = (PlugIn)Activator.CreateInstance(types.First(t => t.IsSubclassOf(typeof(PlugIn))));
            string message = "";
            if (plugIn.OnLoad(ref message) != LoadReturnCode.Success)
            {
                RhinoApp.WriteLine("Unable to load " + path + ": " + message);
                return LoadPlugInResult.ErrorUnknown;
            }
            foreach (Type type in types.Where(t => t.IsSubclassOf(typeof(Command))))
                Command.Register((Command)Activator.CreateInstance(type));
            return LoadPlugInResult.Success;
        }
    }
}

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType { None = 0, Point = 1, Curve = 4, Mesh = 32, AnyObject = -1 }

    public class Layer
    {
        internal LayerTable Table;
        public string Name { get; set; }
        public Guid Id { get; internal set; } = Guid.NewGuid();
        public Guid ParentLayerId { get; set; }
        public int Index { get; internal set; } = -1;
        public string FullPath
        {
            get
            {
                Layer parent = Table?.FirstOrDefault(l => l.Id == ParentLayerId);
                return parent == null ? Name : parent.FullPath + "::" + Name;
            }
        }
    }

    public class ObjectAttributes
    {
        NameValueCollection userStrings = new NameValueCollection();
        public string Name { get; set; }
        public int LayerIndex { get; set; }
        public bool SetUserString(string key, string value)
        {
            if (value == null) userStrings.Remove(key); else userStrings[key] = value;
            return true;
        }
        public string GetUserString(string key) => userStrings[key];
        public NameValueCollection GetUserStrings() => new NameValueCollection(userStrings);
        public ObjectAttributes Duplicate()
        {
            var copy = (ObjectAttributes)MemberwiseClone();
            copy.userStrings = GetUserStrings();
            return copy;
        }
    }

    public class RhinoObject
    {
        internal RhinoObject(GeometryBase geometry, ObjectAttributes attributes)
        {
            Geometry = geometry;
            Attributes = attributes ?? new ObjectAttributes();
        }
        public Guid Id { get; } = Guid.NewGuid();
        public GeometryBase Geometry { get; internal set; }
        public ObjectAttributes Attributes { get; internal set; }
        public ObjectType ObjectType => Geometry.ObjectType;
    }

    public class ObjRef
    {
        readonly RhinoObject rhinoObject;
        public ObjRef(RhinoObject rhinoObject) { this.rhinoObject = rhinoObject; }
        public RhinoObject Object() => rhinoObject;
    }
}

namespace Rhino.DocObjects.Tables
{
    public class LayerTable : IEnumerable<Layer>
    {
        readonly List<Layer> layers = new List<Layer>();
        internal LayerTable(RhinoDoc doc) { }

        public int Count => layers.Count;
        public Layer this[int index] => layers[index];

        public int Add(Layer layer)
        {
            layer.Table = this;
            layer.Index = layers.Count;
            layers.Add(layer);
            return layer.Index;
        }

        public int FindByFullPath(string layerPath, int notFoundReturnValue) =>
            layers.FirstOrDefault(l => l.FullPath == layerPath)?.Index ?? notFoundReturnValue;

        public IEnumerator<Layer> GetEnumerator() => layers.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly List<RhinoObject> objects = new List<RhinoObject>();
        internal ObjectTable(RhinoDoc doc) { }

        public int Count => objects.Count;

        public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            var rhinoObject = new RhinoObject(geometry, attributes?.Duplicate());
            objects.Add(rhinoObject);
            return rhinoObject.Id;
        }
        public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);
        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);
        public Guid AddPoint(Point3d point, ObjectAttributes attributes) => Add(new Point(point), attributes);

        public RhinoObject Find(Guid objectId) => objects.FirstOrDefault(o => o.Id == objectId);
        public RhinoObject[] FindByLayer(Layer layer) => objects.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();

        public bool Delete(Guid objectId, bool quiet) => objects.RemoveAll(o => o.Id == objectId) > 0;

        public bool Replace(Guid objectId, Mesh mesh)
        {
            RhinoObject rhinoObject = Find(objectId);
            if (rhinoObject == null) return false;
            rhinoObject.Geometry = mesh;
            return true;
        }

        public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet)
        {
            if (Find(obj.Id) == null) return false;
            obj.Attributes = newAttributes.Duplicate();
            return true;
        }

        public IEnumerator<RhinoObject> GetEnumerator() => objects.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class StringTable
    {
        readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        public string SetString(string key, string entry)
        {
            strings.TryGetValue(key, out string previous);
            strings[key] = entry;
            return previous;
        }
        public string GetValue(string key) => strings.TryGetValue(key, out string value) ? value : null;
    }
}

namespace Rhino.UI
{
    public enum ShowPanelReason { Show, ShowOnDeactivate, Hide }

    public interface IPanel
    {
        void PanelShown(uint documentSerialNumber, ShowPanelReason reason);
        void PanelHidden(uint documentSerialNumber, ShowPanelReason reason);
        void PanelClosing(uint documentSerialNumber, bool onCloseDocument);
    }

    /// <summary>Registered panels; an open panel is created once and told when it is shown, hidden and closed.</summary>
    public static class Panels
    {
        static readonly Dictionary<Guid, Type> registered = new Dictionary<Guid, Type>();
        static readonly Dictionary<Guid, IPanel> open = new Dictionary<Guid, IPanel>();
        static uint Serial => RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0;

        /// <summary>
        /// The plug-in, caption and icon are dropped and only the type is kept under its class
        /// GUID, since nothing is drawn here; Rhino shows the caption and icon on the panel's tab.
        /// </summary>
        public static void RegisterPanel(PlugIns.PlugIn plugin, Type panelType, string caption, System.Drawing.Icon icon) =>
            registered[panelType.GUID] = panelType;

        public static void OpenPanel(Guid panelId)
        {
            if (!registered.TryGetValue(panelId, out Type type))
            {
                RhinoApp.WriteLine("Unknown panel " + panelId);
                return;
            }
            if (open.ContainsKey(panelId))
                return;
            // The panel class must have a constructor taking one uint, the active document's
            // serial number (0 when there is no active document), or Activator throws; Rhino also
            // accepts a panel class with a parameterless constructor.
            var panel = (IPanel)Activator.CreateInstance(type, Serial);
            open[panelId] = panel;
            panel.PanelShown(Serial, ShowPanelReason.Show);
        }

        public static void ClosePanel(Guid panelId)
        {
            if (!open.TryGetValue(panelId, out IPanel panel))
                return;
            open.Remove(panelId);
            panel.PanelHidden(Serial, ShowPanelReason.Hide);
            panel.PanelClosing(Serial, false);
        }

        public static object GetPanel(Guid panelId, uint documentSerialNumber) =>
            open.TryGetValue(panelId, out IPanel panel) ? panel : null;

        public static Guid[] GetOpenPanelIds() => open.Keys.ToArray();
    }
}

namespace Rhino.Display
{
    /// <summary>A viewport's drawing: with no viewport here, a dot is written to the command line.</summary>
    public class DisplayPipeline
    {
        public void DrawDot(Point3d location, string text) => RhinoApp.WriteLine("dot " + location + ": " + text);
    }
}

// Namespaces the plug-in's files import without using anything from them; a namespace exists only with a type in it.
namespace Rhino.FileIO { internal static class NamespaceMarker { } }
namespace Rhino.Render { internal static class NamespaceMarker { } }
namespace Rhino.Input.Custom { internal static class NamespaceMarker { } }
