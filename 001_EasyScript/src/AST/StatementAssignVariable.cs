/*
 * Variable assignment. The compiler emits the value expression first, then STORE with the target
 * Id, printed as id = value.
 */
namespace EasyScript
{
    public class StatementAssignVariable : Statement
    {
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public Expression Expression { get; set; }

        public string Id { get; set; }

        public override string ToString()
        {
            return this.Id + " = " + this.Expression;
        }
    }
}
