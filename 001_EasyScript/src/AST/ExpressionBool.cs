/*
 * Boolean literal. The constructor maps exactly the text "true" to true and any other text to
 * false; the compiler emits PUSH_BOOL.
 */
namespace EasyScript
{
    public class ExpressionBool : ExpressionLiteral<bool>
    {
        public ExpressionBool(string value)
        {
            this.Value = value == "true";
        }
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public override string ToString()
        {
            return this.Value ? "true" : "false";
        }
    }
}
