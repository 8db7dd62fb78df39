/*
 * Plain string literal. The compiler emits PUSH_STRING with Value, and ToString returns the raw
 * text without surrounding quotes.
 */
namespace EasyScript
{
    public class ExpressionString : ExpressionLiteral<string>
    {
        public ExpressionString(string value)
        {
            this.Value = value;
        }
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public override string ToString()
        {
            return this.Value;
        }
    }
}
