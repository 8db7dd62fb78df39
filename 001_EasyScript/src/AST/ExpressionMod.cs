/*
 * Remainder node; operands are emitted left then right, followed by MOD, and printed infix as %.
 */
namespace EasyScript
{
    public class ExpressionMod : ExpressionBinary
    {
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        protected override string Symbol()
        {
            return "%";
        }
    }
}
