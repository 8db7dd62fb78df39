using System.Collections.Generic;
namespace EasyScript {
    public abstract class Expression : EasyAstNode {
    }
    public class ExpressionArray : Expression {
        public ExpressionArray() => this.Parameters = new List<Expression>();
        public string Name {
            get;
            set;
        }
        public List<Expression> Parameters {
            get;
            set;
        }
        public override void GenerateAsm(EasyCompiler compiler) => compiler.GenerateAsm(this);
        public override string ToString() => this.Name + "[" + StringHelper.Join(", ", this.Parameters) + "]";
    }
    public abstract class ExpressionLiteral<T> : Expression {
        public T Value {
            get;
            set;
        }
    }
    public class ExpressionLocalizableString : ExpressionLiteral<string> {
        public ExpressionLocalizableString(string value) => this.Value = value;
        public override void GenerateAsm(EasyCompiler compiler) => compiler.GenerateAsm(this);
        public override string ToString() => this.Value;
    }
    public class ExpressionNull : Expression {
        public override void GenerateAsm(EasyCompiler compiler) => compiler.GenerateAsm(this);
        public override string ToString() => "null";
    }
    public abstract class ExpressionUnary : Expression {
        protected abstract string Symbol();
        public Expression Expression {
            get;
            set;
        }
        public override string ToString() => this.Symbol() + this.Expression;
    }
    public abstract class Statement : EasyAstNode {
    }
}
