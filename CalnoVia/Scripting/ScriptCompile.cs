/*
 * Compiles prepared C# source in memory through one shared CodeDom provider and one shared
 * CompilerParameters. Assemblies added with AddAssemblies therefore stay referenced for every
 * later Compile until ClearAssemblies is called. Compile stores the success flag and the type
 * named by ScriptClass on the given reference. Compile errors are logged with the whole prepared
 * script and raised as an ArgumentException.
 */
namespace CalnoVia.Scripting
{
    using CalnoVia.Utility;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Text;

    public static class ScriptCompile
    {
        #region Public Methods

        /// <summary>
        /// Each call appends to the shared reference list; names already present are added again.
        /// </summary>
        public static void AddAssemblies(List<string> assemblies)
        {
            foreach (var assembly in assemblies)
            {
                parameters.ReferencedAssemblies.Add(assembly);
            }
        }

        public static void ClearAssemblies() => parameters.ReferencedAssemblies.Clear();

        /// <summary>
        /// reference.ScriptClass must be set beforehand; Assembly.GetType returns null when no type
        /// of that name exists, and TheType then becomes null.
        /// </summary>
        public static void Compile(IScriptReference reference, string script)
        {
            log.Info("Compiling '{0}'", reference.ScriptName);
            var compilerResults = csharpProvider.CompileAssemblyFromSource(parameters, new[] { script });
            if (compilerResults.Errors.HasErrors)
            {
                log.Error("Prepared script:\n{0}", script);
                // ShowErrors always throws, so the two assignments below run only after a compile
                // without errors.
                ShowErrors(compilerResults.Errors, reference);
            }

            reference.IsCompiled = !compilerResults.Errors.HasErrors;
            reference.TheType = compilerResults.CompiledAssembly.GetType(reference.ScriptClass);
        }

        #endregion Public Methods

        #region Private Fields

        private static readonly ILogger log;

        private static readonly CodeDomProvider csharpProvider;

        private static readonly CompilerParameters parameters;

        #endregion Private Fields

        #region Private Constructors

        static ScriptCompile()
        {
            log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()!.DeclaringType!);
            csharpProvider = CodeDomProvider.CreateProvider("CSharp");
            // GenerateInMemory makes CompiledAssembly available straight from the results; these
            // settings apply to every script compiled.
            parameters = new CompilerParameters()
            {
                GenerateInMemory = true,
                GenerateExecutable = false,
                CompilerOptions = "/optimize",
            };
        }

        #endregion Private Constructors

        #region Private Methods

        private static void ShowErrors(CompilerErrorCollection errors, IScriptReference reference)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("{0} error{1} in script '{2}'", errors.Count.ToString(), errors.Count != 1 ? "s" : "", reference.ScriptName).AppendLine();

            for (var errorIndex = 0; errorIndex < errors.Count; ++errorIndex)
            {
                var error = errors[errorIndex];
                sb.AppendFormat("Error {0} at line {1}, column {2}", error.ErrorText, error.Line - reference.LineOffset, error.Column).AppendLine();
            }

            throw new ArgumentException(sb.ToString());
        }
        #endregion Private Methods
    }
}
