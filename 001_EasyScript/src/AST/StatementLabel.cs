/*
 * Named jump target; it compiles to a LABEL instruction carrying Name, the same form the compiler
 * uses for its generated labels.
 */
namespace EasyScript
{
    public class StatementLabel : Statement
    {
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public string Name { get; set; }

        public override string ToString()
        {
            return this.Name + ":";
        }
    }
}
