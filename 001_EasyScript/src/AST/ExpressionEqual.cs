/*
 * Equality node; operands are emitted left then right, followed by EQ, and printed infix as ==.
 */
namespace EasyScript
{
    public class ExpressionEqual : ExpressionBinary
    {
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        protected override string Symbol()
        {
            return "==";
        }
    }
}
