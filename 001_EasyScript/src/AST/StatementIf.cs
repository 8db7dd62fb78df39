/*
 * Conditional with an optional else branch. FalseStatement is null when there is no else. The null
 * case changes the jumps the compiler emits, and ToString then leaves out the else part entirely.
 */
using System;

namespace EasyScript
{
    public class StatementIf : Statement
    {
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public Expression Condition { get; set; }

        public Statement FalseStatement { get; set; }

        public Statement TrueStatement { get; set; }

        public override string ToString()
        {
            return "if (" + this.Condition + ")" + Environment.NewLine
                    + this.TrueStatement
                    + (this.FalseStatement == null ? string.Empty : (Environment.NewLine + "else" + Environment.NewLine + this.FalseStatement));
        }
    }
}
