/*
 * Empty statement; the compiler emits nothing for it, and ToString prints an empty brace pair.
 */
namespace EasyScript
{
    public class StatementEmpty : Statement
    {
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public override string ToString()
        {
            return "{}";
        }
    }
}
