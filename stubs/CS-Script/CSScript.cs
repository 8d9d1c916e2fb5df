// Stand-in for CS-Script (CSScriptLib): CSScript's evaluators compile C# code (ordinary classes)
// in memory with the served Roslyn compiler and load the result. References: the assemblies of
// the running framework, those added with ReferenceAssembly/ReferenceAssemblyOf, and, when
// EvaluatorConfig.RefernceDomainAsemblies is set, every assembly loaded in the process. A compile
// error throws CompilerException with the compiler's messages. Roslyn is the only engine here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace CSScriptLib
{
    public enum EvaluatorEngine
    {
        Roslyn
    }

    public class EvaluatorConfig
    {
        public EvaluatorEngine Engine { get; set; } = EvaluatorEngine.Roslyn;

        /// <summary>Whether scripts reference every assembly loaded in the process (the name is the library's own).</summary>
        public bool RefernceDomainAsemblies { get; set; } = true;
    }

    public static class CSScript
    {
        public static EvaluatorConfig EvaluatorConfig { get; } = new EvaluatorConfig();

        /// <summary>A new evaluator of the configured engine.</summary>
        public static IEvaluator Evaluator => new RoslynEvaluator();

        public static IEvaluator RoslynEvaluator => new RoslynEvaluator();
    }

    public interface IEvaluator
    {
        IEvaluator ReferenceAssemblyOf<T>();

        IEvaluator ReferenceAssembly(Assembly assembly);

        /// <summary>Compiles the code and loads it as a new assembly.</summary>
        Assembly CompileCode(string scriptText);

        /// <summary>Compiles the code and returns a new instance of its first public class.</summary>
        dynamic LoadCode(string scriptText);
    }

    public class CompilerException : ApplicationException
    {
        public CompilerException(string message)
            : base(message)
        {
        }
    }

    internal class RoslynEvaluator : IEvaluator
    {
        private readonly List<string> _references = new List<string>();

        public IEvaluator ReferenceAssemblyOf<T>() => ReferenceAssembly(typeof(T).Assembly);

        public IEvaluator ReferenceAssembly(Assembly assembly)
        {
            if (!string.IsNullOrEmpty(assembly.Location) && !_references.Contains(assembly.Location))
            {
                _references.Add(assembly.Location);
            }

            return this;
        }

        public Assembly CompileCode(string scriptText)
        {
            IEnumerable<string> files = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") ?? string.Empty)
                .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries)
                .Concat(_references);
            if (CSScript.EvaluatorConfig.RefernceDomainAsemblies)
            {
                files = files.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location)).Select(a => a.Location));
            }

            // One reference per assembly name: the first seen wins.
            MetadataReference[] references = files
                .GroupBy(Path.GetFileNameWithoutExtension, StringComparer.OrdinalIgnoreCase)
                .Select(g => (MetadataReference)MetadataReference.CreateFromFile(g.First()))
                .ToArray();

            CSharpCompilation compilation = CSharpCompilation.Create(
                "Script" + Guid.NewGuid().ToString("N"),
                new[] { CSharpSyntaxTree.ParseText(scriptText, new CSharpParseOptions(LanguageVersion.Latest)) },
                references,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

            using var image = new MemoryStream();
            var result = compilation.Emit(image);
            if (!result.Success)
            {
                throw new CompilerException(string.Join(Environment.NewLine,
                    result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => d.ToString())));
            }

            return Assembly.Load(image.ToArray());
        }

        public dynamic LoadCode(string scriptText)
        {
            Assembly assembly = CompileCode(scriptText);
            Type type = assembly.GetTypes().FirstOrDefault(t => t.IsClass && t.IsPublic && !t.IsAbstract)
                        ?? throw new InvalidOperationException("The script defines no public class.");
            return Activator.CreateInstance(type);
        }
    }
}

namespace CSScripting
{
    public static class AssemblyExtensions
    {
        /// <summary>A new instance of the type of that name (or full name) in the assembly, nested types included.</summary>
        public static object CreateObject(this Assembly assembly, string typeName)
        {
            Type type = assembly.GetType(typeName)
                        ?? assembly.GetTypes().FirstOrDefault(t => t.Name == typeName)
                        ?? throw new TypeLoadException($"Type '{typeName}' was not found in the script.");
            return Activator.CreateInstance(type);
        }
    }
}
