/*
 * Keeps the source of one user process in a UTF-8 file and compiles it into an IProcessPlugin on
 * demand. Setting FileName derives Name and Id; Code is read lazily from the file and, when
 * changed, written back and marked for recompilation. The Plugin getter compiles at most once per
 * change: it clears the flag first, stores null and rethrows on failure, and raises Compiled in
 * either case. Compilation inserts Id and Name overrides into the class deriving from BaseProcess,
 * adds references named by #include lines and maps compiler error lines back to the user's text.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Welnovel.Analytic31.CommonClasses.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    public class CustomProcessInfo
    {
        private string _fileName;
        private string _code;
        private IProcessPlugin _plugin;
        private bool _needCompile = true;

        public static string GenerateName(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>
        /// A file named Peaks.cs gives Name Peaks and Id UserProcess.Peaks.Id, so files with the
        /// same name in different folders share an Id.
        /// </summary>
        public static string GenerateId(string fileName)
        {
            return string.Format("UserProcess.{0}.Id", GenerateName(fileName));
        }

        public string Name { get; private set; }
        public string Id { get; private set; }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                Name = GenerateName(value);
                Id = GenerateId(value);
            }
        }

        public string Code
        {
            get
            {
                // A null or empty cache triggers a read of the whole file, so an empty source file
                // is reread on every access.
                if (string.IsNullOrEmpty(_code))
                {
                    Load();
                }
                return _code;
            }
            set
            {
                // Assigning the same text does nothing, so neither the file nor the compile flag
                // is touched.
                if (_code == value)
                {
                    return;
                }

                _needCompile = true;
                _code = value;
                Save();
            }
        }

        public bool NeedCompile
        {
            get { return _needCompile; }
            set { _needCompile = value; }
        }

        public IProcessPlugin Plugin
        {
            get
            {
                if (_needCompile)
                {
                    // The flag is cleared before compiling, so a failed compilation is not retried
                    // on the next read until Code changes or NeedCompile is set again.
                    _needCompile = false;
                    try
                    {
                        _plugin = Compile();
                    }
                    catch (Exception)
                    {
                        _plugin = null;
                        throw;
                    }
                    finally
                    {
                        OnCompiled();
                    }
                }
                return _plugin;
            }
        }

        public event Action Compiled;

        protected void OnCompiled()
        {
            var handler = Compiled;
            if (handler != null) handler();
        }

        private IProcessPlugin Compile()
        {
            // In GLP mode no plugin is built, so Plugin returns null without an error.
            if (Common.UserRights.IsGLPActive)
            {
                return null;
            }
            
            var code = Code;
            if (string.IsNullOrEmpty(code))
            {
                throw new Analytic31Exception(Resources.CustomProcessInfo_Compile_Отсутсвует_код);
            }

            var builder = new StringBuilder();
            // Folding CRLF into LF and splitting on LF gives one entry per source line, which the
            // error-line mapping below relies on.
            var codes = code.Replace("\r\n", "\n").Split(new[] { '\n' }).ToList();
            var baseDepth = 0;
            var i0 = 0;
            var i1 = 0;

            const string include = "#include";

            var libs = new List<string>()
                {
                    "Welnovel.Analytic31.CustomProcessBase.dll" //стандартная библиотека для работы через интерфейсы
                };
            foreach (var cod in codes)
            {
                // Any line containing #include, in any letter case, whose remainder ends in .dll
                // adds that remainder as a referenced library; the line itself is still passed to
                // the compiler.
                var i2 = cod.IndexOf(include, StringComparison.InvariantCultureIgnoreCase);
                if (i2 > -1)
                {
                    var l = cod.Substring(i2 + include.Length).Trim();
                    if (l.EndsWith(".dll", true, System.Globalization.CultureInfo.InvariantCulture))
                    {
                        libs.Add(l);
                    }
                }

                switch (baseDepth)
                {
                    case 0: //рассчет количества добавленных строк
                        i0++;
                        if (cod.Replace(" ", "").Contains(":BaseProcess"))
                        {
                            baseDepth = 1;
                        }
                        break;
                    case 1:
                        builder.AppendLine("public override string Id {get { return \"" + Id + "\"; }}");
                        builder.AppendLine("public override string Name {get { return \"" + Name + "\"; }}");
                        i1 = i0 + 2;
                        baseDepth = 2;
                        break;
                }
                builder.AppendLine(cod);
            }

            if (baseDepth < 2)
            {
                throw new Analytic31Exception(Resources.CustomProcessInfo_Compile_Отсутсвует_базовый_класс__BaseProcess_);
            }

            var paramiters = Utils.CreateDefaultCompilerParameters();

            foreach (var str in libs)
            {
                // A library found beside the executable is referenced by its full path; otherwise
                // the bare name is left for the compiler to resolve.
                var filePath = Path.Combine(Paths.ExePath, str);
                if (File.Exists(filePath))
                {
                    paramiters.ReferencedAssemblies.Add(filePath);
                }
                else
                {
                    paramiters.ReferencedAssemblies.Add(str);
                }
            }
            code = builder.ToString();

            var compiler = Utils.CodeProvider.CompileAssemblyFromSource(paramiters, code);
            if (compiler.Errors.Count > 0)
            {
                var shift = i1 - i0; //необходимо удалить код добавленный для корректной загрузки и компиляции плугина
                builder.Clear();
                var list = new List<CompileError>();
                foreach (CompilerError err in compiler.Errors)
                {
                    var i2 = err.Line <= i0
                                 ? err.Line
                                 : err.Line - shift;
                    var item = new CompileError(err.ErrorText, i2, err.Column);
                    list.Add(item);
                    builder.AppendLine(item.ToString());
                }
                throw new CompileException(builder.ToString(), list);
            }
            var types = compiler.CompiledAssembly.GetTypes();
            var fromType = typeof(IProcessPlugin);
            foreach (var type in types)
            {
                // The first type implementing IProcessPlugin is instantiated through its
                // parameterless constructor; if there is none, the result is null.
                if (type.GetInterface(fromType.FullName) == fromType)
                {
                    return Activator.CreateInstance(type) as IProcessPlugin;
                }
            }
            return null;
        }

        public void Load()
        {
            using (var sr = new StreamReader(FileName, Encoding.UTF8))
            {
                _code = sr.ReadToEnd();
            }
        }

        public void Save()
        {
            using (var sw = new StreamWriter(FileName, false, Encoding.UTF8))
            {
                sw.Write(Code);
            }
        }
    }

    public class CompileException : Analytic31Exception
    {
        public CompileException(string text, IEnumerable<CompileError> errors)
            : base(text)
        {
            this.Errors = errors.ToArray();
        }

        public CompileError[] Errors { get; private set; }
    }

    public class CompileError
    {
        public CompileError(string text, int line, int column)
        {
            this.Text = text;
            this.Line = line;
            this.Column = column;
        }

        public string Text { get; private set; }
        public int Line { get; private set; }
        public int Column { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} ({1},{2})", Text, Line, Column);
        }
    }
}
