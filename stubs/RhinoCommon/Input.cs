// Stand-in for Rhino.Input.RhinoGet: Rhino's command-line prompts. Each prompt reads the next line of standard input
// (Console.In): an empty line answers nothing (the caller's default stands), "Escape" or the end of input cancels,
// object prompts take object names separated by spaces, and points are typed as x,y,z.
using System;
using System.Globalization;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input
{
    public static class RhinoGet
    {
        static Result Read(string prompt, out string answer)
        {
            answer = Console.In.ReadLine();
            RhinoApp.WriteLine(prompt + ": " + (answer ?? "Escape"));
            if (answer == null || answer.Trim().Equals("Escape", StringComparison.OrdinalIgnoreCase))
                return Result.Cancel;
            answer = answer.Trim();
            return answer.Length == 0 ? Result.Nothing : Result.Success;
        }

        static Result Parse<T>(string prompt, ref T value, Func<string, T> parse)
        {
            Result result = Read(prompt, out string answer);
            if (result != Result.Success) return result;
            try
            {
                value = parse(answer);
                return Result.Success;
            }
            catch (FormatException)
            {
                RhinoApp.WriteLine("Not a valid answer: " + answer);
                return Result.Failure;
            }
        }

        static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// acceptNothing is ignored by every prompt here, so an empty line gives Result.Nothing
        /// whether or not it was allowed; in Rhino only a prompt with acceptNothing set returns
        /// Nothing when Enter is pressed.
        /// </summary>
        public static Result GetString(string prompt, bool acceptNothing, ref string outputString) =>
            Parse(prompt, ref outputString, s => s);

        public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber) =>
            Parse(prompt, ref outputNumber, Number);

        public static Result GetInteger(string prompt, bool acceptNothing, ref int outputNumber) =>
            Parse(prompt, ref outputNumber, s => int.Parse(s, CultureInfo.InvariantCulture));

        public static Result GetBool(string prompt, bool acceptNothing, string offPrompt, string onPrompt, ref bool boolValue) =>
            Parse(prompt + " (" + offPrompt + "/" + onPrompt + ")", ref boolValue, s =>
                s.Equals(onPrompt, StringComparison.OrdinalIgnoreCase) ? true
                : s.Equals(offPrompt, StringComparison.OrdinalIgnoreCase) ? false
                : throw new FormatException());

        public static Result GetPoint(string prompt, bool acceptNothing, out Point3d point)
        {
            point = new Point3d();
            return Parse(prompt, ref point, s =>
            {
                double[] xyz = s.Split(',').Select(Number).ToArray();
                return xyz.Length == 3 ? new Point3d(xyz[0], xyz[1], xyz[2]) : throw new FormatException();
            });
        }

        public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
        {
            Result result = GetMultipleObjects(prompt, acceptNothing, filter, out ObjRef[] objects);
            rhObject = objects?.FirstOrDefault();
            return result;
        }

        public static Result GetMultipleObjects(string prompt, bool acceptNothing, ObjectType filter, out ObjRef[] rhObjects)
        {
            rhObjects = null;
            string names = null;
            Result result = Parse(prompt, ref names, s => s);
            if (result != Result.Success) return result;
            var found = RhinoDoc.ActiveDoc.Objects
                .Where(o => (o.ObjectType & filter) != 0 && names.Split(' ', ',').Contains(o.Attributes.Name))
                .Select(o => new ObjRef(o)).ToArray();
            if (found.Length == 0)
            {
                RhinoApp.WriteLine("No object of that kind is named " + names);
                return Result.Failure;
            }
            rhObjects = found;
            return Result.Success;
        }
    }
}
