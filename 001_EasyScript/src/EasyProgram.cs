/*
 * Drives source text through the optional preprocessor, the lexer, the parser and the compiler in
 * that order. The resulting instructions are held read-only behind Count and an indexer, and byte
 * code converts in both directions through EasyAssembler. Debug printing is governed by static
 * fields shared by all compilations.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace EasyScript
{
    public delegate void CompilerErrorCallback(string message, string file, int line, int column);

    public class EasyProgram
    {
        /// <summary>
        /// Copies the given sequence into the private list, so later additions to or removals from
        /// the source collection do not affect the program.
        /// </summary>
        public EasyProgram(IEnumerable<EasyInstruction> instructions)
        {
            this.instructions.Clear();
            this.instructions.AddRange(instructions);
        }

        public int Count
        {
            get { return instructions.Count; }
        }

        public EasyInstruction this[int i]
        {
            get 
            { 
                return instructions[i]; 
            }
        }

        public static bool ShowDebug = false;
        public static Action<string> PrintAst;
        public static Action<string> PrintScript;
        public static Action<string> PrintTokens;

        public static EasyProgram FromByteCode(byte[] bytes)
        {
            return EasyAssembler.Disassemble(bytes);
        }
        /// <summary>
        /// Returns null on any failure instead of throwing. A CompileException reports its own
        /// file, line and column to the callback. Any other exception reports the given file with
        /// line and column 0. Without a callback, failures are silent.
        /// </summary>
        public static EasyProgram FromEasy(string code, string file, EasyPreProcessor preprocessor = null, CompilerErrorCallback error = null)
        {
            EasyLexer lexer = new EasyLexer();
            EasyParser parser = new EasyParser();
            EasyCompiler compiler = new EasyCompiler();
            try
            {
                if (preprocessor != null)
                {
                    code = preprocessor.Process(code);
                }

                IList<Token> tokens = lexer.Tokenize(code, file);
                EasyAstRoot ast = parser.Parse(tokens, file);
                EasyProgram prog = compiler.Compile(ast);

                // Printing happens only after every stage has succeeded and only for the hooks
                // that are set. A failed compile therefore prints nothing, and an exception thrown
                // by a print hook is reported like a compile error.
                if (ShowDebug)
                {
                    if (PrintTokens != null)
                    {
                        PrintTokens(StringHelper.Join<Token>("\n", tokens));
                    }

                    if (PrintAst != null)
                    {
                        PrintAst(ast.ToString());
                    }

                    if (PrintScript != null)
                    {
                        PrintScript(prog.ToAsm());
                    }
                }

                return prog;
            }
            catch(CompileException ex)
            {
                if (error != null)
                    error(ex.Message, ex.File, ex.Line, ex.Column);
                return null;
            }
            catch (Exception ex)
            {
                if (error != null)
                    error(ex.Message, file, 0, 0);
                return null;
            }
        }
        public string ToAsm()
        {
            return ToString();
        }
        public byte[] ToByteCode()
        {
            return EasyAssembler.Assemble(this);
        }
        public override string ToString()
        {
            return StringHelper.Join<EasyInstruction>("\n", this.instructions);
        }

        private readonly List<EasyInstruction> instructions = new List<EasyInstruction>();
    }

    public static class StringHelper
    {
        /// <summary>
        /// Appends each item through StringBuilder and places the separator only between items, so
        /// a single item gets none and an empty list yields an empty string.
        /// </summary>
        public static string Join<T>(string separator, IList<T> list)
        {
            StringBuilder builder = new StringBuilder();
            int size = list.Count;
            for (int i = 0; i < size; i++)
            {
                builder.Append(list[i]);
                if (i != size - 1)
                    builder.Append(separator);
            }
            return builder.ToString();
        }
    }
}
