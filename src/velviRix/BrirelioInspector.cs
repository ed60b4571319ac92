using System;
using Eto.Forms;
using Rhino;
using Rhino.UI;

namespace velviRix
{
    /// <summary>
    /// register attribute
    /// </summary>

    [System.Runtime.InteropServices.Guid("1E7780CA-F004-4AE7-B918-19E68BF7C7C8")]
    public class BrirelioInspector : Eto.Forms.Panel, Rhino.UI.IPanel
    {

        /// <summary>
        /// Required method for Panel registration. The Guid specified here should match that on the class.
        /// </summary>
        Guid PanelId
        {
            // Must equal the Guid attribute on the class, because the panel is registered and
            // opened by that id.
            get { return new Guid("1E7780CA-F004-4AE7-B918-19E68BF7C7C8"); }
        }

        public BrirelioInspector(uint documentSerialNumber)
        {
            RhinoApp.WriteLine("Inspector-constructor: " + this.ToString());

            Title = this.GetType().Name;

            var layout = new DynamicLayout();

            var button = new Button { Text = "Restart Brirelio Inspector" };
            button.Click += (sender, e) =>
            {
                // Runs cmd_inspector, which builds the inspector's script-driven content.
                execute_named_command("inspector");
            };

            layout.AddRow(button);
            layout.AddRow(null);
            Content = layout;
        }

        public static void execute_named_command(string name)
        {
            // The document is passed as null, so the scripts set up their context with no specific
            // document.
            PythonGlue.Instance.execute_named_command(name, null);
        }
        public static void execute_function(string name)
        {
            PythonGlue.Instance.execute_function(name, null);
        }
        /// <summary>
        /// The tab title of the panel. Users will not see this unless the panel is docked with another panel.
        /// </summary> 
        public string Title { get; }

        /// <summary>
        /// Called when the panel is closing
        /// </summary>
        public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
        {
            // The panel's lifecycle events go to functions of the same name in object_editor.
            // These throw if the scripts have not loaded.
            execute_function("inspector_close");
        }

        public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
        {
            execute_function("inspector_hide");
        }

        /// <summary>
        /// Called when the panel is shown
        /// </summary>
        public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
        {
            execute_function("inspector_show");
        }
    }
}
