/*
 * Parse or lex error that carries the source file, line, column and character index. The
 * constructor appends file, line and column to the message text; Index is only stored.
 */
using System;

namespace EasyScript {
    public class CompileException : Exception {
        public CompileException(string message, string file, int line, int column, int index) : base(CreateMessage(message, file, line, column)) {
            this.Line = line;
            this.File = file;
            this.Column = column;
            this.Index = index;
        }
        public int Column { get; private set; }
        public string File { get; private set; }
        public int Index { get; private set; }
        public int Line { get; private set; }
        static string CreateMessage(string message, string file, int line, int column) => message + " (File: " + file + " Line: " + line + " Column: " + column + ")";
    }
}
