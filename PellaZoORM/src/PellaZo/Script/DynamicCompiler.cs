/*
 * Compiles source text with a CodeDom provider into an in-memory library assembly. The caller sets
 * the language, the reference assembly files and the source, then calls Compile. Compile resets
 * ResultAssembly and the error text on every call. On failure it collects one line per error, and
 * SourceCodeWithCompilerErrorMessage prints the numbered source above it.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Text;

namespace PellaZo.Script
{
    /// <summary>
    /// 动态编译器使用的语言
    /// </summary>
    public enum CompilerLanguage
    {
        /// <summary>
        /// The member name is passed to CodeDomProvider.CreateProvider via ToString, so each name
        /// must be a language name that method knows.
        /// </summary>
        CSharp
    }

    /// <summary>
    /// 在内存中编译源代码，生成程序集
    /// </summary>
    public class DynamicCompiler
    {
        private CompilerLanguage _Language = CompilerLanguage.CSharp;
        /// <summary>
        /// File names or paths of assemblies the compiled code refers to; they are passed unchanged
        /// to CompilerParameters.
        /// </summary>
        private StringCollection _ReferenceAssemblies = new StringCollection();
        private string _SourceCode = null;
        private Assembly _ResultAssembly = null;
        private string _CompilerErrorMessage = null;

        public DynamicCompiler()
        {
        }

        public CompilerLanguage Language
        {
            get { return _Language; }
            set { _Language = value; }
        }

        /// <summary>
        /// 引用的程序集文件
        /// </summary>
        public StringCollection ReferenceAssemblies
        {
            get { return _ReferenceAssemblies; }
        }

        public string SourceCode
        {
            get { return _SourceCode; }
            set { _SourceCode = value; }
        }

        public Assembly ResultAssembly
        {
            get { return _ResultAssembly; }
        }

        /// <summary>
        /// 编译错误信息，每行一个错误
        /// </summary>
        public string CompilerErrorMessage
        {
            get { return _CompilerErrorMessage; }
        }

        /// <summary>
        /// 带行号的源代码及其后的编译错误信息
        /// </summary>
        public string SourceCodeWithCompilerErrorMessage
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // A null source is read as empty text, so only the error text is returned.
                StringReader reader = new StringReader( _SourceCode == null ? "" : _SourceCode );
                int lineNumber = 1;
                for( string line = reader.ReadLine() ; line != null ; line = reader.ReadLine() )
                {
                    sb.AppendLine( lineNumber.ToString().PadLeft( 5 ) + " " + line );
                    lineNumber++;
                }
                sb.Append( _CompilerErrorMessage );
                return sb.ToString();
            }
        }

        /// <summary>
        /// 编译源代码，成功返回真
        /// </summary>
        public bool Compile()
        {
            // Cleared first, so a failed compile never leaves the previous assembly or the
            // previous errors visible.
            _ResultAssembly = null;
            _CompilerErrorMessage = null;
            using( CodeDomProvider provider = CodeDomProvider.CreateProvider( _Language.ToString() ) )
            {
                string[] references = new string[ _ReferenceAssemblies.Count ];
                // CompilerParameters takes a string array, so the StringCollection is copied into
                // one of the same size.
                _ReferenceAssemblies.CopyTo( references , 0 );
                CompilerParameters options = new CompilerParameters( references );
                // Gives a library kept in memory and written to no file.
                options.GenerateInMemory = true;
                options.GenerateExecutable = false;
                CompilerResults results = provider.CompileAssemblyFromSource( options , _SourceCode );
                // Warnings alone do not fail the compile; only errors make Compile return false.
                if( results.Errors.HasErrors )
                {
                    StringBuilder sb = new StringBuilder();
                    foreach( CompilerError error in results.Errors )
                    {
                        // Warnings are left out of the message, so every line in it is a real
                        // error.
                        if( !error.IsWarning )
                        {
                            sb.AppendLine( "Line " + error.Line + ": " + error.ErrorNumber + " " + error.ErrorText );
                        }
                    }
                    _CompilerErrorMessage = sb.ToString();
                    return false;
                }
                _ResultAssembly = results.CompiledAssembly;
                return true;
            }
        }
    }
}
