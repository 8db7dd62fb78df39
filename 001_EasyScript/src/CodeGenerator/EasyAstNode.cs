namespace EasyScript {
    public abstract class EasyAstNode {
        public abstract void GenerateAsm(EasyCompiler compiler);
    }
}
