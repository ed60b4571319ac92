using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino.Runtime;

namespace velviRix
{
    public class IconLoader
    {
        public static System.Drawing.Icon LoadPngIcon(string path)
        {
            // Returns null, after writing to the Rhino command line, when the file cannot be read
            // as an image.
            try
            {
                // Load the PNG image from the file
                using (var bitmap = new System.Drawing.Bitmap(path))
                {
                    // Convert the bitmap to an icon
                    return System.Drawing.Icon.FromHandle(bitmap.GetHicon());
                }
            }
            catch (Exception ex)
            {
                // Handle exceptions gracefully
                RhinoApp.WriteLine("Failed to load icon: " + ex.Message);
                return null;
            }
        }
    }

    public class velviRixPlugin : PlugIn
    {
        public velviRixPlugin()
        {
            // Rhino creates the plug-in once, and that instance is exposed as Instance.
            Instance = this;
        }

        ///<summary>Gets the only instance of the velviRixPlugin plug-in.</summary>
        public static velviRixPlugin Instance
        {
            get; private set;
        }

        public void register(bool inspector = false)
        {
            // Registers a panel with Rhino.

            var assembly = System.Reflection.Assembly.GetExecutingAssembly();

            // load the icon from the embedded resources
            var BrirelioIcon = new System.Drawing.Icon(assembly.GetManifestResourceStream("velviRix.EmbeddedResources.velviRix.ico"));

            // The panel id comes from the Guid attribute on BrirelioInspector, which must match
            // the id that ShowPanelOnce opens.
            Panels.RegisterPanel(this, typeof(BrirelioInspector), "brirelioInspector", BrirelioIcon);
        }

        static void debug_pathes()
        {

            // Get the executing assembly
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();


            // Get the resource names
            string[] resourceNames = assembly.GetManifestResourceNames();


            // Iterate over the resource names and print them
            Console.WriteLine("Embedded Resources:");
            foreach (string resourceName in resourceNames)
            {
                RhinoApp.WriteLine(resourceName);
            }
        }

        void OnHelloCommandClicked(object sender, EventArgs e)
        {
            RhinoApp.WriteLine("hello");
        }
        void OnExitCommandClicked(object sender, EventArgs e)
        {
            RhinoApp.WriteLine("exit");
        }

        void ShowPanelOnce(object sender, EventArgs e)
        {
            // Unsubscribes first, so the panel opens on the first idle event only.
            RhinoApp.Idle -= ShowPanelOnce;
            Panels.OpenPanel(new Guid("1E7780CA-F004-4AE7-B918-19E68BF7C7C8"));
        }

        // You can override methods here to change the plug-in behavior on
        // loading and shut down, add options pages to the Rhino _Option command
        // and maintain plug-in wide options in a document.
        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            // Creating PythonGlue sets PythonGlue.Instance, which the inspector needs. The Python
            // modules themselves load lazily, on the first command or when the panel first shows.
            new PythonGlue();
            register();
            RhinoApp.Idle += ShowPanelOnce;
            return LoadReturnCode.Success;
        }
    }
}
