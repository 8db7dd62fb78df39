/*
 * Variable reference by name. The compiler emits a single LOAD carrying the name, and ToString
 * prints the bare name.
 */
namespace EasyScript
{
    public class ExpressionVariable : Expression
    {
        public ExpressionVariable(string value)
        {
            this.Name = value;
        }
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public string Name { get; set; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
