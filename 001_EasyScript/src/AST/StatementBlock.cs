/*
 * Brace-delimited statement list. The compiler emits the contained statements in order and adds no
 * instructions of its own, so an empty block produces no code. ToString prints each statement on
 * its own line between braces.
 */
using System;
using System.Collections.Generic;

namespace EasyScript
{
    public class StatementBlock : Statement
    {
        public StatementBlock()
        {
            this.Statements = new List<Statement>();
        }
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public List<Statement> Statements { get; private set; }

        public override string ToString()
        {
            return "{" + Environment.NewLine
                + StringHelper.Join(Environment.NewLine, this.Statements) + Environment.NewLine
                + "}";
        }
    }
}
