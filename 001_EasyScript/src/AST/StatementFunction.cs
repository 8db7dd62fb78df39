/*
 * Function call used as a statement; the compiler emits the call and then a POP instruction.
 */
namespace EasyScript
{
    public class StatementFunction : Statement
    {
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public ExpressionFunction Function { get; set; }

        public override string ToString()
        {
            return this.Function + ";";
        }
    }
}
