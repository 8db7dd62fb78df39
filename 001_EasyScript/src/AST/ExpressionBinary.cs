/*
 * Base for two-operand nodes. ToString fully parenthesizes, so Add(a, Multiply(b, c)) prints as (a
 * + (b * c)).
 */
namespace EasyScript
{
    public abstract class ExpressionBinary : Expression
    {
        public Expression Left { get; set; }

        public Expression Right { get; set; }

        protected abstract string Symbol();

        public override string ToString()
        {
            string s = "(";
            s += this.Left;
            s += " " + this.Symbol() + " ";
            s += this.Right;
            s += ")";

            return s;
        }
    }
}
