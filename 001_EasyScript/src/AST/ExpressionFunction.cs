/*
 * Function-call node with a name and argument expressions. The compiler pushes each argument in
 * order, then the argument count, then CALL with the name. A call with no arguments therefore
 * pushes only a zero count before CALL.
 */
using System.Collections.Generic;

namespace EasyScript
{
    public class ExpressionFunction : Expression
    {
        public ExpressionFunction()
        {
            this.Parameters = new List<Expression>();
        }
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public string Name { get; set; }

        public List<Expression> Parameters { get; set; }

        public override string ToString()
        {
            return this.Name + "(" + StringHelper.Join(", ", this.Parameters) + ")";
        }
    }
}
