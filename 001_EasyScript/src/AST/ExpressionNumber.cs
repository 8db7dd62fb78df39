/*
 * Numeric literal held as a double; the compiler emits it with PUSH_DOUBLE.
 */
using System.Globalization;

namespace EasyScript
{
    public class ExpressionNumber : ExpressionLiteral<double>
    {
        public ExpressionNumber(string value)
        {
            double parsed;
            // Parsing uses the invariant culture, so "1.5" reads as 1.5 on any locale, and text
            // that does not parse becomes 0.
            this.Value = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : 0d;
        }
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public override string ToString()
        {
            return this.Value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
