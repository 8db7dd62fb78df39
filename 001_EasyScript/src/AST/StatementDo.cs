/*
 * Do-while loop. The body runs before the condition is tested, and a break inside the body jumps
 * to this loop's end label. ToString prints the condition after the body.
 */
using System;

namespace EasyScript
{
    public class StatementDo : Statement
    {
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public Expression Condition { get; set; }

        public Statement Statement { get; set; }

        public override string ToString()
        {
            return "do" + Environment.NewLine
                + this.Statement + Environment.NewLine
                + "while (" + this.Condition + ")";
        }
    }
}
