// Stand-in for Rhino.Runtime.PythonScript: Rhino's Python, handed on to IronPython from NuGet. One engine is shared by
// every script (so sys.modules lasts), each script has its own scope. Rhino's Python has the standard library and the
// NuGet IronPython has none, so the few standard modules the plug-in's scripts import (imp.new_module,
// traceback.print_exc) are supplied here, with Rhino's scriptcontext module. print goes to the command line.
using System;
using IronPython.Hosting;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

namespace Rhino.Runtime
{
    public class PythonScript
    {
        const string Setup = @"
import sys
def _module(name, **members):
    module = type(sys)(name)
    module.__dict__.update(members)
    sys.modules[name] = module

def _print_exc():
    kind, value, tb = sys.exc_info()
    print('Traceback (most recent call last):')
    while tb is not None:
        print('  line %d, in %s' % (tb.tb_lineno, tb.tb_frame.f_code.co_name))
        tb = tb.tb_next
    print('%s: %s' % (kind.__name__, value))

class _CommandLine(object):
    def write(self, text):
        System.Console.Out.Write(text)
    def flush(self):
        pass

import System
_module('imp', new_module=lambda name: type(sys)(name))
_module('traceback', print_exc=_print_exc)
_module('scriptcontext', doc=None)
sys.stdout = sys.stderr = _CommandLine()
";
        static readonly Lazy<ScriptEngine> engine = new Lazy<ScriptEngine>(() =>
        {
            ScriptEngine created = Python.CreateEngine();
            created.Runtime.LoadAssembly(typeof(PythonScript).Assembly);
            created.Runtime.LoadAssembly(typeof(System.Drawing.Color).Assembly);
            created.Execute(Setup, created.CreateScope());
            return created;
        });

        internal ScriptScope Scope { get; } = engine.Value.CreateScope();

        public static PythonScript Create() => new PythonScript();

        public void SetVariable(string name, object value) => Scope.SetVariable(name, value);

        /// <summary>Sets scriptcontext.doc to the document, as Rhino does before it runs a script.</summary>
        public void SetupScriptContext(object doc)
        {
            ScriptScope setup = engine.Value.CreateScope();
            setup.SetVariable("_doc", doc);
            engine.Value.Execute("import scriptcontext\nscriptcontext.doc = _doc", setup);
        }

        public PythonCompiledCode Compile(string script) =>
            new PythonCompiledCode(engine.Value.CreateScriptSourceFromString(script, SourceCodeKind.File).Compile());
    }

    public class PythonCompiledCode
    {
        readonly CompiledCode code;
        internal PythonCompiledCode(CompiledCode code) { this.code = code; }
        public void Execute(PythonScript scope) => code.Execute(scope.Scope);
    }
}
