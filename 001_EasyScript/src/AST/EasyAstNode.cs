/*
 * Defines the base syntax-tree types. Every concrete node implements GenerateAsm by passing itself
 * back to the compiler, so the compiler overload for that node's own type emits its instructions.
 * Also holds the null literal, the localizable string literal, the indexed array read and the
 * unary-operator base, whose ToString prints the symbol before the operand.
 */
using System.Collections.Generic;

namespace EasyScript
{
    public abstract class EasyAstNode
    {
        public abstract void GenerateAsm(EasyCompiler compiler);
    }

    public abstract class Expression : EasyAstNode
    { }

    /// <summary>
    /// Base for literals that carry a typed Value; the subclasses use bool, double and string.
    /// </summary>
    public abstract class ExpressionLiteral<T> : Expression
    {
        public T Value { get; set; }
    }

    public class ExpressionNull : Expression
    {
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }
        public override string ToString()
        {
            return "null";
        }
    }

    public class ExpressionLocalizableString : Expression
    {
        public ExpressionLocalizableString(string value)
        {
            this.Value = value;
        }
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }
        public string Value { get; set; }
        public override string ToString()
        {
            return "\"" + this.Value + "\"";
        }
    }

    public class ExpressionArray : Expression
    {
        public ExpressionArray()
        {
            this.Parameters = new List<Expression>();
        }
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }
        public string Name { get; set; }

        /// <summary>
        /// Index expressions. The compiler emits each one in order, then pushes their count, then
        /// LOAD_ARRAY with Name.
        /// </summary>
        public List<Expression> Parameters { get; set; }

        public override string ToString()
        {
            return this.Name + "[" + StringHelper.Join(", ", this.Parameters) + "]";
        }
    }

    public abstract class ExpressionUnary : Expression
    {
        public Expression Expression { get; set; }

        protected abstract string Symbol();

        public override string ToString()
        {
            return this.Symbol() + this.Expression;
        }
    }

    public abstract class Statement : EasyAstNode
    { }
}
