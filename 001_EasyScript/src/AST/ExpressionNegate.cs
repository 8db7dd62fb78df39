/*
 * Unary minus node; the compiler emits the operand and then NEG, and ToString prints -operand.
 */
namespace EasyScript
{
    public class ExpressionNegate : ExpressionUnary
    {
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        protected override string Symbol()
        {
            return "-";
        }
    }
}
