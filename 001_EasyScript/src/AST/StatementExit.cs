/*
 * Exit statement; it compiles to a single EXIT instruction with no operand and prints as exit;.
 */
namespace EasyScript
{
    public class StatementExit : Statement
    {
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public override string ToString()
        {
            return "exit;";
        }
    }
}
