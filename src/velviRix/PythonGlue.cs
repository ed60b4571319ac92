/*
 * Loads Python modules embedded in the assembly into Rhino's script engine and runs named commands
 * or functions from them. The static Instance holds the most recently constructed object, and
 * callers reach the glue through it. The init method runs init_python once per object, guarded by
 * _init_python, and both execute methods call init first, so their `from ... import *` finds
 * modules already registered. reset_python empties sys.modules and reloads the full module list
 * without going through init.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Rhino;
using Rhino.FileIO;
using Rhino.Runtime;
using Rhino.UI;

namespace velviRix
{
    class PythonGlue
    {
        public PythonGlue()
        {
            // Each construction overwrites Instance, so Instance is null until the first
            // PythonGlue exists.
            Instance = this;
        }
        private bool _init_python = false;
        public static PythonGlue Instance { get; private set; }

        public static string StreamToString(Stream stream)
        {
            // The stream is rewound before reading, so it must be seekable; a null stream from a
            // missing resource throws here.
            stream.Position = 0;
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public string get_resource(string name)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // Embedded resource names are "velviRix.python_links.<name>.py", so name must match
            // the embedded file's base name.
            return StreamToString(assembly.GetManifestResourceStream("velviRix.python_links." + name + ".py"));
        }

        /// <summary>    
        /// Sets up the module "sph_utils"    
        /// with messages found in "messages.csv"   
        /// </summary> 
        public void init_messages()
        {
            var script = PythonScript.Create();
            try {
                var assembly = Assembly.GetExecutingAssembly();
                string text = StreamToString(assembly.GetManifestResourceStream("velviRix.python_links.messages.csv"));
                // The CSV text is pasted inside a raw triple-quoted literal, so it reaches
                // sph_utils as written, provided it contains no run of three single quotes.
                string str_appendix = @"# -*- coding: utf-8 -*-;
import sph_utils;
sph_utils.init_messages_from_string(r'''{0}''')";
                str_appendix = string.Format(str_appendix, text);
                var code = script.Compile(str_appendix);
                script.SetupScriptContext(RhinoDoc.ActiveDoc);
                code.Execute(script);
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine(ex.ToString());
                // The error is logged to the Rhino command line and then rethrown, so the caller
                // still sees the failure.
                throw ex;
            }
        }

        public void create_module(string name)
        {
            // Runs the source in a fresh module's namespace and registers it in sys.modules, so
            // later imports by name find it; for example, "cmds" loads resource
            // "velviRix.python_links.cmds.py" as module cmds. Python errors are printed, not
            // raised to C#.
            string str_module = @"import sys,imp
my_code = r'''
{0}
'''
try:
    mymodule = imp.new_module('{1}')
    exec(my_code, mymodule.__dict__)
    sys.modules['{1}'] = mymodule
    import {1}
except Exception as e:
    print(e)
    import traceback
    traceback.print_exc()
";

            try { 
                var script = PythonScript.Create();
                string text = get_resource(name);
                str_module = string.Format(str_module, text, name);
                var code = script.Compile(str_module);
                script.SetupScriptContext(RhinoDoc.ActiveDoc);
                code.Execute(script);
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine(ex.ToString());
                throw ex;
            }
        }
        public void init_python()
        {            
            // sph_utils must exist before init_messages, which imports it; each later module is
            // registered as it is created, so it can import any module created above it.
            create_module("sph_utils");
            init_messages();
            
            create_module("api_helpers");
            create_module("version");
            create_module("onboarding_dialog");
            create_module("design_gui");

            create_module("rhino_client");
            create_module("generate_project_from_input");
            create_module("cmd_helpers");
            create_module("cmds");
            create_module("internal_cmds");
            create_module("object_editor");
            create_module("tweaks_dialog");
            create_module("grasshopper_glue");
        }

        public void execute_named_command(string name, RhinoDoc doc)
        {
            init();
            var script = PythonScript.Create();
            // The name becomes part of a function call; for example, "inspector" runs
            // cmd_inspector() after importing everything from internal_cmds and cmds.
            string str_cmd = @"from internal_cmds import *;from cmds import *;cmd_{0}();";
            try
            {
                string text = string.Format(str_cmd, name);
                script.SetupScriptContext(doc);
                script.Compile(text).Execute(script);
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine(ex.ToString());
                throw ex;
            }
        }
        public void execute_function(string name, RhinoDoc doc)
        {
            init();
            var script = PythonScript.Create();
            // Functions resolve from object_editor; for example, "inspector_show" runs
            // inspector_show().
            string str_cmd = @"from object_editor import *;{0}()";
            try
            {
                string text = string.Format(str_cmd, name);
                script.SetupScriptContext(doc);
                script.Compile(text).Execute(script);
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine(ex.ToString());
                throw ex;
            }
        }
        public void init()
        {
            // The flag is set only after init_python returns, so an exception leaves it false and
            // the next call retries the full load.
            if (!_init_python)
            {
                init_python();
                _init_python = true;
            }
        }

        public void reset_python()
        {
            var script = PythonScript.Create();
            // This clears every loaded module, including the ones created by create_module, so
            // they must be recreated afterwards.
            string str_cmd = @"
import gc
import sys

# Clear Python variables and modules
gc.collect()  # Garbage collection
sys.modules.clear()  # Clear loaded modules
";

            try
            {
                // Compile and execute the command
                script.Compile(str_cmd).Execute(script);
                RhinoApp.WriteLine("Python state cleared.");
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("Error: " + ex.Message);
                // A failure here rethrows before the reload below, leaving the module table empty.
                throw;
            }
            // The reload calls init_python directly, so _init_python keeps its current value.
            init_python();
        }
    }

}
