/*
 * Assignment to an array element. The compiler pushes each index expression, then the index count,
 * then the value, and finishes with STORE_ARRAY naming the array. ToString omits the indices and
 * prints id[] = value.
 */
using System.Collections.Generic;

namespace EasyScript
{
    public class StatementAssignArray : Statement
    {
        public StatementAssignArray()
        {
            this.Indices = new List<Expression>();
        }
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public Expression Expression { get; set; }

        public string Id { get; set; }

        public List<Expression> Indices { get; set; }

        public override string ToString()
        {
            return this.Id + "[] = " + this.Expression;
        }
    }
}
