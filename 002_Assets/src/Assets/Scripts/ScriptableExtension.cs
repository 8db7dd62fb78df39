/*
 * Holds an EasyProgram through a settable Script property and has no other behaviour.
 */
using EasyScript;

public class ScriptableExtension
{
    public EasyProgram Script { get; set; }
}
