/*
 * Break statement; it compiles to a jump to the innermost enclosing loop's end, or to nothing
 * outside loops.
 */
namespace EasyScript
{
    public class StatementBreak : Statement
    {
        public override void GenerateAsm(EasyCompiler compiler)
        {
            compiler.GenerateAsm(this);
        }

        public override string ToString()
        {
            return "break;";
        }
    }
}
