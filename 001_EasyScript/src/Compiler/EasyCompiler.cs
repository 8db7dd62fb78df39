/*
 * Turns a syntax tree into a flat instruction list in postfix order. Compile resets state and
 * starts dispatch at the root. Each node calls back into the overload for its type, which emits
 * its children before its own opcode, so operands precede operators. Control flow becomes LABEL
 * pseudo-instructions plus JMP and JNT jumps, named with a per-compile counter. A stack of break
 * targets ties each break to the innermost loop. The instruction list and counter are instance
 * state that every call modifies, so one instance should not run two compiles at once.
 */
using System.Collections.Generic;

namespace EasyScript
{
    public class EasyCompiler
    {
        /// <summary>
        /// Break targets. Each loop pushes its end label just before emitting its body and pops it
        /// right after, so Peek gives the innermost loop's end.
        /// </summary>
        private readonly Stack<string> breakLabels = new Stack<string>();

        /// <summary>
        /// Instructions emitted during the current compile, in emission order; every Add appends
        /// here.
        /// </summary>
        private readonly List<EasyInstruction> instructions = new List<EasyInstruction>();

        /// <summary>
        /// Supplies unique label suffixes. Each if, while or do takes the current value and
        /// increments it, so a while containing an if produces while_start_0 and if_start_1.
        /// </summary>
        private int counter;
        
        public EasyProgram Compile(EasyAstRoot ast)
        {
            this.BeginCompile();

            ast.GenerateAsm(this);

            var result = new EasyProgram(this.instructions);
            // Emptied once the program is built, so no instructions linger on the compiler between
            // compiles.
            this.instructions.Clear();

            return result;
        }

        /// <summary>
        /// Every binary operator follows this shape: left, right, opcode. For example, 1 + 2
        /// becomes PUSH_DOUBLE 1, PUSH_DOUBLE 2, ADD.
        /// </summary>
        public void GenerateAsm(ExpressionAdd node)
        {
            node.Left.GenerateAsm(this);
            node.Right.GenerateAsm(this);
            this.Add(EasyInstructionType.ADD);
        }

        public void GenerateAsm(ExpressionGreater node)
        {
            node.Left.GenerateAsm(this);
            node.Right.GenerateAsm(this);
            this.Add(EasyInstructionType.GT);
        }

        /// <summary>
        /// Both sides are emitted as straight-line code, so the right operand runs even when the
        /// left is false.
        /// </summary>
        public void GenerateAsm(ExpressionAnd node)
        {
            node.Left.GenerateAsm(this);
            node.Right.GenerateAsm(this);
            this.Add(EasyInstructionType.AND);
        }

        public void GenerateAsm(ExpressionBool node)
        {
            this.Add(EasyInstructionType.PUSH_BOOL, node.Value);
        }

        public void GenerateAsm(ExpressionEqual node)
        {
            node.Left.GenerateAsm(this);
            node.Right.GenerateAsm(this);
            this.Add(EasyInstructionType.EQ);
        }

        public void GenerateAsm(ExpressionDivide node)
        {
            node.Left.GenerateAsm(this);
            node.Right.GenerateAsm(this);
            this.Add(EasyInstructionType.DIV);
        }

        public void GenerateAsm(ExpressionGreaterEqual node)
        {
            node.Left.GenerateAsm(this);
            node.Right.GenerateAsm(this);
            this.Add(EasyInstructionType.GTEQ);
        }

        /// <summary>
        /// Variables are referenced by name only; this method does not check that the name was ever
        /// assigned.
        /// </summary>
        public void GenerateAsm(ExpressionVariable node)
        {
            this.Add(EasyInstructionType.LOAD, node.Name);
        }

        public void GenerateAsm(ExpressionLess node)
        {
            node.Left.GenerateAsm(this);
            node.Right.GenerateAsm(this);
            this.Add(EasyInstructionType.LT);
        }

        public void GenerateAsm(ExpressionLessEqual node)
        {
            node.Left.GenerateAsm(this);
            node.Right.GenerateAsm(this);
            this.Add(EasyInstructionType.LTEQ);
        }

        public void GenerateAsm(ExpressionMod node)
        {
            node.Left.GenerateAsm(this);
            node.Right.GenerateAsm(this);
            this.Add(EasyInstructionType.MOD);
        }

        public void GenerateAsm(ExpressionMultiply node)
        {
            node.Left.GenerateAsm(this);
            node.Right.GenerateAsm(this);
            this.Add(EasyInstructionType.MUL);
        }

        /// <summary>
        /// Unary operators emit their operand first, then the opcode, so -x becomes LOAD x, NEG.
        /// </summary>
        public void GenerateAsm(ExpressionNegate node)
        {
            node.Expression.GenerateAsm(this);
            this.Add(EasyInstructionType.NEG);
        }

        public void GenerateAsm(ExpressionNot node)
        {
            node.Expression.GenerateAsm(this);
            this.Add(EasyInstructionType.NOT);
        }

        public void GenerateAsm(ExpressionNotEqual node)
        {
            node.Left.GenerateAsm(this);
            node.Right.GenerateAsm(this);
            this.Add(EasyInstructionType.NEQ);
        }

        public void GenerateAsm(ExpressionNumber node)
        {
            this.Add(EasyInstructionType.PUSH_DOUBLE, node.Value);
        }

        /// <summary>
        /// For x = y + 1 the output is LOAD y, PUSH_DOUBLE 1, ADD, STORE x.
        /// </summary>
        public void GenerateAsm(StatementAssignVariable node)
        {
            node.Expression.GenerateAsm(this);
            this.Add(EasyInstructionType.STORE, node.Id);
        }

        public void GenerateAsm(ExpressionOr node)
        {
            node.Left.GenerateAsm(this);
            node.Right.GenerateAsm(this);
            this.Add(EasyInstructionType.OR);
        }

        public void GenerateAsm(ExpressionString node)
        {
            this.Add(EasyInstructionType.PUSH_STRING, node.Value);
        }

        public void GenerateAsm(ExpressionSubtract node)
        {
            node.Left.GenerateAsm(this);
            node.Right.GenerateAsm(this);
            this.Add(EasyInstructionType.SUB);
        }

        /// <summary>
        /// A block adds no scope and no instructions; only its statements are emitted.
        /// </summary>
        public void GenerateAsm(StatementBlock node)
        {
            foreach (var statement in node.Statements)
            {
                statement.GenerateAsm(this);
            }
        }

        public void GenerateAsm(EasyAstRoot node)
        {
            foreach (var statement in node.Statements)
            {
                statement.GenerateAsm(this);
            }
        }

        /// <summary>
        /// With counter 0, do { body } while (c) gives do_start_0:, body, c, JNT do_end_0, JMP
        /// do_start_0, do_end_0:.
        /// </summary>
        public void GenerateAsm(StatementDo node)
        {
            // The number is taken before the body is emitted, so nested constructs get later
            // numbers and distinct labels.
            var label = this.counter++;

            this.Label("do_start_" + label);
            this.breakLabels.Push("do_end_" + label);
            node.Statement.GenerateAsm(this);
            // Popped before the condition, so the break target reverts to the enclosing loop, if
            // there is one.
            this.breakLabels.Pop();

            node.Condition.GenerateAsm(this);

            // A false condition leaves the loop; otherwise the following JMP repeats the body.
            this.Add(EasyInstructionType.JNT, "do_end_" + label);

            this.Add(EasyInstructionType.JMP, "do_start_" + label);
            this.Label("do_end_" + label);
        }

        public void GenerateAsm(StatementEmpty node)
        {
        }

        public void GenerateAsm(StatementFunction node)
        {
            node.Function.GenerateAsm(this);
            // POP follows the call because its value is not used in statement position.
            this.Add(EasyInstructionType.POP);
        }

        /// <summary>
        /// With counter 3 and an else, the output is if_start_3:, cond, JNT if_false_3,
        /// then-branch, JMP if_end_3, if_false_3:, else-branch, if_end_3:. Without an else, JNT
        /// targets if_end_3 directly.
        /// </summary>
        public void GenerateAsm(StatementIf node)
        {
            var label = this.counter++;
            this.Label("if_start_" + label);

            node.Condition.GenerateAsm(this);

            if (node.FalseStatement != null)
            {
                this.Add(EasyInstructionType.JNT, "if_false_" + label);
                node.TrueStatement.GenerateAsm(this);
                // This jump keeps the then-branch from falling through into the else code.
                this.Add(EasyInstructionType.JMP, "if_end_" + label);
                this.Label("if_false_" + label);
                node.FalseStatement.GenerateAsm(this);
            }
            else
            {
                this.Add(EasyInstructionType.JNT, "if_end_" + label);
                node.TrueStatement.GenerateAsm(this);
            }
            this.Label("if_end_" + label);
        }

        /// <summary>
        /// With counter 2, the output is while_start_2:, cond, JNT while_end_2, body, JMP
        /// while_start_2, while_end_2:. A false first test therefore skips the body entirely.
        /// </summary>
        public void GenerateAsm(StatementWhile node)
        {
            var label = this.counter++;

            this.Label("while_start_" + label);
            node.Condition.GenerateAsm(this);
            this.Add(EasyInstructionType.JNT, "while_end_" + label);
            // Pushed after the condition, so only breaks in the body target this loop.
            this.breakLabels.Push("while_end_" + label);
            node.Statement.GenerateAsm(this);
            this.breakLabels.Pop();
            this.Add(EasyInstructionType.JMP, "while_start_" + label);
            this.Label("while_end_" + label);
        }

        /// <summary>
        /// Arguments go left to right, then their count as an int, then CALL. For example, f(a, 2)
        /// gives LOAD a, PUSH_DOUBLE 2, PUSH_INT 2, CALL f.
        /// </summary>
        public void GenerateAsm(ExpressionFunction node)
        {
            foreach (var expression in node.Parameters)
            {
                expression.GenerateAsm(this);
            }

            this.Add(EasyInstructionType.PUSH_INT, node.Parameters.Count);
            this.Add(EasyInstructionType.CALL, node.Name);
        }

        public void GenerateAsm(StatementLabel node)
        {
            // User labels share the LABEL opcode with generated labels; no checks are made on the
            // name here.
            this.Add(EasyInstructionType.LABEL, node.Name);
        }

        public void GenerateAsm(StatementGoto node)
        {
            // A plain JMP to the named label; this method does not check whether that label
            // exists.
            this.Add(EasyInstructionType.JMP, node.Name);
        }

        public void GenerateAsm(ExpressionNull node)
        {
            this.Add(EasyInstructionType.PUSH_NULL);
        }
        

        /// <summary>
        /// Indices first, then their count, then LOAD_ARRAY. For example, a[i, 1] gives LOAD i,
        /// PUSH_DOUBLE 1, PUSH_INT 2, LOAD_ARRAY a.
        /// </summary>
        public void GenerateAsm(ExpressionArray node)
        {
            foreach (var expression in node.Parameters)
            {
                expression.GenerateAsm(this);
            }

            this.Add(EasyInstructionType.PUSH_INT, node.Parameters.Count);
            this.Add(EasyInstructionType.LOAD_ARRAY, node.Name);
        }

        /// <summary>
        /// The value is emitted after the index count, unlike a read. For example, a[0] = x gives
        /// PUSH_DOUBLE 0, PUSH_INT 1, LOAD x, STORE_ARRAY a.
        /// </summary>
        public void GenerateAsm(StatementAssignArray node)
        {
            foreach (var expression in node.Indices)
            {
                expression.GenerateAsm(this);
            }

            this.Add(EasyInstructionType.PUSH_INT, node.Indices.Count);
            node.Expression.GenerateAsm(this);
            this.Add(EasyInstructionType.STORE_ARRAY, node.Id);
        }

        public void GenerateAsm(StatementExit node)
        {
            this.Add(EasyInstructionType.EXIT);
        }

        public void GenerateAsm(StatementBreak node)
        {
            // Outside any loop the stack is empty, so break emits nothing and raises no error.
            if (this.breakLabels.Count > 0)
                this.Add(EasyInstructionType.JMP, this.breakLabels.Peek());
        }

        public void GenerateAsm(ExpressionLocalizableString node)
        {
            this.Add(EasyInstructionType.PUSH_LSTRING, node.Value);
        }

        /// <summary>
        /// Every emitted instruction passes through here. The parameter stays null for operand-less
        /// opcodes, which EasyInstruction.ToString prints bare.
        /// </summary>
        private void Add(EasyInstructionType op, object parameter = null)
        {
            this.instructions.Add(new EasyInstruction { Opcode = op, Parameter = parameter });
        }

        /// <summary>
        /// Resets the counter, break stack and list, so label numbers restart at 0 on each Compile.
        /// </summary>
        private void BeginCompile()
        {
            this.counter = 0;
            this.breakLabels.Clear();
            this.instructions.Clear();
        }

        /// <summary>
        /// Generated labels use the LABEL opcode, just as user labels do.
        /// </summary>
        private void Label(string name)
        {
            this.Add(EasyInstructionType.LABEL, name);
        }
    }
}
