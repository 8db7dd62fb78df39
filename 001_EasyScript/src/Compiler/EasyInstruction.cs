/*
 * One compiled instruction: an opcode plus an optional operand of any type. ToString produces a
 * listing line: labels print as name: at the margin, and other opcodes are indented four spaces.
 */
using System.Globalization;

namespace EasyScript
{
    public class EasyInstruction
    {
        public EasyInstructionType Opcode { get; set; }

        public object Parameter { get; set; }

        public override string ToString()
        {
            if (this.Opcode == EasyInstructionType.LABEL)
            {
                return this.Parameter + ":";
            }

            object prm = this.Parameter;

            if (prm == null)
                return "    " + this.Opcode;

            // Lowercase, to match source syntax; bool's own ToString would print True.
            if (prm is bool)
                prm = (bool) this.Parameter ? "true" : "false";

            // Invariant culture keeps 1.5 printing as 1.5 even on comma-decimal locales.
            if (prm is double)
                prm = ((double) prm).ToString(CultureInfo.InvariantCulture);

            return "    " + this.Opcode + " " + prm;
        }
    }
}
