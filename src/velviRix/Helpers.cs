/*
 * Shared support code that flattens a Grasshopper data tree of component outputs into a list,
 * loads embedded icon images, and runs a named function from the Python module grasshopper_glue
 * with input and output dictionaries. DictionaryGoo lets a string-keyed dictionary travel along
 * Grasshopper wires.
 */
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Render;
using Rhino.Runtime;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace velviRix
{
    public class Helpers
    {
        public static List<DictionaryGoo> flatten_tree(GH_Structure<IGH_Goo> tree)
        {
            List<DictionaryGoo> output = new List<DictionaryGoo>();

            // Branches are visited in tree order and items in branch order, so the list keeps that
            // sequence. Any item that is not a DictionaryGoo throws InvalidCastException.
            foreach (var path in tree.Branches)
            {
                foreach (var goo in path)
                {
                    output.Add((DictionaryGoo)goo);
                }
            }

            return output;
        }

        public static Bitmap namedBitmap(string name)
        {
            // Builds the embedded resource name, so "gha_boundary" becomes
            // "velviRix.Resources.gha_boundary.png"; the resource must be embedded under exactly
            // this name.
            name = "velviRix.Resources." + name + ".png";
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

            try
            {
                // If the resource is missing, the stream is null and the Bitmap constructor
                // throws. The catch then logs the resource name and the method returns null.
                return new Bitmap(assembly.GetManifestResourceStream(name));
            }
            catch
            {
                RhinoApp.WriteLine("problem with resource " + name);
            }

            return null;
        }

        public static void execute_command(string name, Dictionary<string, object> state, Dictionary<string, object> output)
        {
            new PythonGlue();
            PythonGlue.Instance.init();

            var sc = PythonScript.Create();
            // With the name "solid", this becomes "from grasshopper_glue import
            // *;solid(globals());". The called function therefore receives the script globals,
            // which hold the input_variable and output_variable set below.
            string code = "from grasshopper_glue import *;{0}(globals());";
            try
            {
                string code_formatted = string.Format(code, name);
                sc.SetVariable("input_variable", state);
                sc.SetVariable("output_variable", output);
                sc.Compile(code_formatted).Execute(sc);
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine(e.ToString());
                throw e;
            }
        }
    }

    public class DictionaryGoo : GH_Goo<Dictionary<String, Object>>
    {
        public DictionaryGoo(Dictionary<string, object> dictionary)
        {
            base.Value = dictionary;
        }

        public override bool IsValid => Value != null;

        public override string TypeName => "DictionaryGoo";

        public override string TypeDescription => "Custom Goo that stores a Dictionary<string, object>";

        public override IGH_Goo Duplicate()
        {
            // This is a shallow copy: the new dictionary has the same keys, but values such as
            // meshes are shared rather than cloned.
            return new DictionaryGoo(new Dictionary<string, object>(Value));
        }

        public override string ToString()
        {
            return $"DictionaryGoo with {Value.Count} entries";
        }

        public override bool CastTo<Q>(ref Q target)
        {
            return false;
        }

        public override bool CastFrom(object source)
        {
            return false;
        }
    }
}
