/*
 * Pre-tested loop. The condition is checked before each pass, and breaks in the body jump to this
 * loop's end label. ToString prints the header and then the body.
 */
using System;

namespace EasyScript
{
    public class StatementWhile : Statement
    {
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public Expression Condition { get; set; }

        public Statement Statement { get; set; }

        public override string ToString()
        {
            return "while (" + this.Condition + ")" + Environment.NewLine
                   + this.Statement;
        }
    }
}
