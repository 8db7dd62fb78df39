/*
 * Declares the byte-sized opcode set for compiled scripts. It also declares the delegate shapes
 * for host functions, which take an object array and return an object, and for parameterless
 * script actions.
 */
namespace EasyScript
{
    public enum EasyInstructionType : byte
    {
        NONE,

        PUSH_STRING,
        PUSH_DOUBLE,
        PUSH_INT,
        PUSH_BOOL,
        PUSH_NULL,

        POP,
        LOAD,
        STORE,

        CALL,

        JMP,
        JNT,

        LABEL,

        ADD,
        SUB,
        MUL,
        DIV,
        MOD,
        NEG,

        EQ,
        NEQ,
        LT,
        GT,
        LTEQ,
        GTEQ,

        AND,
        OR,
        NOT,

        LOAD_ARRAY,
        STORE_ARRAY,

        EXIT,

        PUSH_LSTRING
    }

    public delegate object FunctionSymbol(object[] parameters);
    public delegate void ScriptAction();
}
