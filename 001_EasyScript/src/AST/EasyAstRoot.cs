/*
 * Top of the syntax tree: an ordered statement list that the compiler emits in sequence. ToString
 * prints each statement on its own line.
 */
using System;
using System.Collections.Generic;

namespace EasyScript
{
    public class EasyAstRoot : EasyAstNode
    {
        public EasyAstRoot()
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
            return StringHelper.Join(Environment.NewLine, this.Statements);
        }
    }
}
