/*
 * Runs an EasyProgram, a list of instructions for a stack machine, against a private symbol table.
 * ExecuteCoroutine is the core loop. It resets state, indexes the labels, then fetches and
 * dispatches instructions one by one, pushing operands onto and popping them from a shared stack.
 * A CALL to a function that returns IEnumerator is stepped in place and its yields pass up to the
 * caller, so a host can spread a script over several frames. ExecuteImmediate runs the same loop
 * to completion, and a finally block always resets the running flag and clears temporaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EasyScript {
    public class VirtualMachine {
        /// <summary>
        /// Maps each label name to the index of its LABEL instruction. It is rebuilt at the start
        /// of every run.
        /// </summary>
        readonly Dictionary<string, int> labels = new Dictionary<string, int>();
        /// <summary>
        /// Holds every intermediate value. Binary operators pop the right operand first, then the
        /// left.
        /// </summary>
        readonly Stack<object> operandStack = new Stack<object>();
        readonly SymbolTable symbolTable = new SymbolTable();
        bool abort;
        /// <summary>
        /// Index of the next instruction to run. It is incremented before dispatch, so a jump that
        /// assigns it takes effect on the next step.
        /// </summary>
        int currentInstruction;
        /// <summary>
        /// Prevents a second run from starting while a coroutine run is in progress; such a call
        /// simply yields nothing.
        /// </summary>
        bool isRunning;
        StringTable stringTable;
        public ScriptAction ScriptBegin;
        public ScriptAction ScriptEnd;
        /// <summary>
        /// These forward to the symbol table's callbacks, so handlers fire for lookups from script
        /// code and from GetVar alike.
        /// </summary>
        public event Action<string> FunctionNotFound {
            add { symbolTable.FunctionNotFound += value; }
            remove { symbolTable.FunctionNotFound -= value; }
        }
        public event Action<string> VariableNotFound {
            add { symbolTable.VariableNotFound += value; }
            remove { symbolTable.VariableNotFound -= value; }
        }
        /// <summary>
        /// Only sets a flag; the loop checks it before fetching each instruction, so the current
        /// instruction and any coroutine being stepped run to completion first.
        /// </summary>
        public void Abort() => abort = true;
        public void ClearFunctions() => symbolTable.ClearFunctions();
        public void ClearVariables() => symbolTable.ClearVariables();
        public IEnumerator ExecuteCoroutine(EasyProgram program) {
            if (program == null || isRunning) { yield break; }
            BeginRun(program);
            try {
                while (currentInstruction < program.Count) {
                    // Leaving here still runs the finally block, so EndRun fires the end callback
                    // and clears temporaries on abort too.
                    if (abort) {
                        yield break;
                    }
                    var instruction = program[currentInstruction];
                    currentInstruction += 1;
                    // Only CALLs to functions that return IEnumerator take this path; other calls
                    // go through RunFunctionCall.
                    if ((instruction.Opcode == EasyInstructionType.CALL) && (symbolTable.TryGetCoroutine(instruction.Parameter as string, out var coroutine))) {
                        var parameters = ReadFunctionParameters();
                        var iterator = (IEnumerator)coroutine(parameters);
                        // Each value the host coroutine yields is passed straight to this
                        // iterator's caller. Script execution resumes only after the coroutine
                        // finishes.
                        while (iterator.MoveNext()) { yield return iterator.Current; }
                        // After the coroutine ends, its final Current is pushed as the call's
                        // result, with null becoming false, just like an ordinary call.
                        operandStack.Push(iterator.Current ?? false);
                    } else {
                        RunImmediateInstruction(instruction);
                    }
                }
            } finally {
                EndRun();
            }
        }
        /// <summary>
        /// Drains the coroutine in one go and discards its yielded values, so coroutine functions
        /// run synchronously here.
        /// </summary>
        public void ExecuteImmediate(EasyProgram program) {
            var iterator = ExecuteCoroutine(program);
            while (iterator.MoveNext()) { }
        }
        public Dictionary<string, object> GetTemporaryVariables() => symbolTable.GetTemporaryVariables();
        public object GetVar(string name) => symbolTable.GetVariable(name);
        public Dictionary<string, object> GetVariables() => symbolTable.GetVariables();
        public string ListVars() => symbolTable.ListVars();
        public void RegisterFunction(string name, FunctionSymbol func) => symbolTable.RegisterFunction(name, func);
        public void SetStringTable(StringTable stringTable) => this.stringTable = stringTable;
        public void SetVar(string name, object value) => symbolTable.SetVariable(name, value);
        void BeginRun(EasyProgram program) {
            isRunning = true;
            currentInstruction = 0;
            abort = false;
            // Values left over from an earlier or aborted run are discarded.
            operandStack.Clear();
            labels.Clear();
            // Labels are collected before anything runs, so forward jumps resolve.
            LoadLabels(program);
            if (ScriptBegin != null) { ScriptBegin(); }
        }
        void EndRun() {
            isRunning = false;
            // Temporaries (the "_" names) last for exactly one run.
            symbolTable.ClearTemporaries();
            if (ScriptEnd != null) { ScriptEnd(); }
        }
        void LoadLabels(EasyProgram program) {
            for (var i = 0; i < program.Count; i++) {
                if (program[i].Opcode == EasyInstructionType.LABEL) { labels[(string)program[i].Parameter] = i; }
            }
        }
        /// <summary>
        /// Expects the index count on top of the stack with the indices below it, the last index
        /// nearest the top. String indices are quoted, so a["1"] and a[1] name different slots, and
        /// a null index becomes an empty string. For example, pushing 1, "x" and then count 2 gives
        /// { "1", "\"x\"" }.
        /// </summary>
        string[] ReadArrayIndices() {
            var count = Convert.ToInt32(operandStack.Pop());
            var indices = new string[count];
            for (var i = count - 1; i >= 0; i--) {
                var index = operandStack.Pop();
                var indexString = string.Empty;
                if (index is string) {
                    indexString = "\"" + index + "\"";
                } else if (index != null) { indexString = index.ToString(); }
                indices[i] = indexString;
            }
            return indices;
        }
        /// <summary>
        /// Argument layout: the arguments in order, then their count on top. Filling from the end
        /// puts the first pushed argument at parameters[0].
        /// </summary>
        object[] ReadFunctionParameters() {
            var count = Convert.ToInt32(operandStack.Pop());
            var parameters = new object[count];
            for (var i = count - 1; i >= 0; i--) { parameters[i] = operandStack.Pop(); }
            return parameters;
        }
        void RunAdd() {
            var operand2 = operandStack.Pop();
            var operand1 = operandStack.Pop();
            object result;
            // If either side is a string, both are turned into text and joined, so "a" + 1 gives
            // "a1". Otherwise the values are added as numbers, so true + 1 gives 2.
            if ((operand1 is string) || (operand2 is string)) {
                result = SymbolTable.ConvertToString(operand1) + SymbolTable.ConvertToString(operand2);
            } else {
                result = SymbolTable.ToNumber(operand1) + SymbolTable.ToNumber(operand2);
            }
            operandStack.Push(result);
        }
        void RunAnd() {
            var operand2 = operandStack.Pop();
            var operand1 = operandStack.Pop();
            operandStack.Push(SymbolTable.ToBool(operand1) && SymbolTable.ToBool(operand2));
        }
        void RunDivide() {
            var operand2 = operandStack.Pop();
            var operand1 = operandStack.Pop();
            // Both sides are doubles, so dividing by zero gives Infinity or NaN instead of
            // throwing; the same holds for modulus.
            operandStack.Push(SymbolTable.ToNumber(operand1) / SymbolTable.ToNumber(operand2));
        }
        void RunEqual() {
            var operand2 = operandStack.Pop();
            var operand1 = operandStack.Pop();
            operandStack.Push(SymbolTable.AreEqual(operand1, operand2));
        }
        void RunExit() => Abort();
        void RunFunctionCall(EasyInstruction instruction) {
            var parameters = ReadFunctionParameters();
            var returnValue = symbolTable.CallFunction(instruction.Parameter as string, parameters);
            // A null or missing result is pushed as false, so every call leaves exactly one value
            // on the stack for a following POP or use.
            operandStack.Push(returnValue ?? false);
        }
        void RunGreater() {
            var operand2 = operandStack.Pop();
            var operand1 = operandStack.Pop();
            operandStack.Push(SymbolTable.ToNumber(operand1) > SymbolTable.ToNumber(operand2));
        }
        void RunGreaterEqual() {
            var operand2 = operandStack.Pop();
            var operand1 = operandStack.Pop();
            operandStack.Push(SymbolTable.ToNumber(operand1) >= SymbolTable.ToNumber(operand2));
        }
        /// <summary>
        /// LABEL has no case here, so when execution reaches a label it does nothing. An unknown
        /// opcode is skipped the same way.
        /// </summary>
        void RunImmediateInstruction(EasyInstruction instruction) {
            switch (instruction.Opcode) {
                case EasyInstructionType.PUSH_DOUBLE:
                    RunPushDouble(instruction);
                    break;
                case EasyInstructionType.PUSH_INT:
                    RunPushInt(instruction);
                    break;
                case EasyInstructionType.PUSH_STRING:
                    RunPushString(instruction);
                    break;
                case EasyInstructionType.PUSH_LSTRING:
                    RunPushLocalizableString(instruction);
                    break;
                case EasyInstructionType.PUSH_BOOL:
                    RunPushBool(instruction);
                    break;
                case EasyInstructionType.PUSH_NULL:
                    RunPushNull();
                    break;
                case EasyInstructionType.POP:
                    RunPop();
                    break;
                case EasyInstructionType.LOAD:
                    RunLoad(instruction);
                    break;
                case EasyInstructionType.STORE:
                    RunStore(instruction);
                    break;
                case EasyInstructionType.LOAD_ARRAY:
                    RunLoadArray(instruction);
                    break;
                case EasyInstructionType.STORE_ARRAY:
                    RunStoreArray(instruction);
                    break;
                case EasyInstructionType.CALL:
                    RunFunctionCall(instruction);
                    break;
                case EasyInstructionType.JMP:
                    RunJump(instruction);
                    break;
                case EasyInstructionType.JNT:
                    RunJumpNotTrue(instruction);
                    break;
                case EasyInstructionType.ADD:
                    RunAdd();
                    break;
                case EasyInstructionType.SUB:
                    RunSubtract();
                    break;
                case EasyInstructionType.MUL:
                    RunMultiply();
                    break;
                case EasyInstructionType.DIV:
                    RunDivide();
                    break;
                case EasyInstructionType.MOD:
                    RunModulus();
                    break;
                case EasyInstructionType.NEG:
                    RunNegate();
                    break;
                case EasyInstructionType.EQ:
                    RunEqual();
                    break;
                case EasyInstructionType.NEQ:
                    RunNotEqual();
                    break;
                case EasyInstructionType.LT:
                    RunLess();
                    break;
                case EasyInstructionType.GT:
                    RunGreater();
                    break;
                case EasyInstructionType.LTEQ:
                    RunLessEqual();
                    break;
                case EasyInstructionType.GTEQ:
                    RunGreaterEqual();
                    break;
                case EasyInstructionType.AND:
                    RunAnd();
                    break;
                case EasyInstructionType.OR:
                    RunOr();
                    break;
                case EasyInstructionType.NOT:
                    RunNot();
                    break;
                case EasyInstructionType.EXIT:
                    RunExit();
                    break;
            }
        }
        /// <summary>
        /// A jump to an unknown label leaves currentInstruction alone, so execution goes on with
        /// the next instruction. The target is the LABEL itself, which does nothing when run.
        /// </summary>
        void RunJump(EasyInstruction instruction) {
            if (labels.TryGetValue((string)instruction.Parameter, out var line)) { currentInstruction = line; }
        }
        void RunJumpNotTrue(EasyInstruction instruction) {
            // The condition is popped whether or not the jump is taken, and the jump happens
            // whenever ToBool is false, which includes null, strings and 0.
            var value = operandStack.Pop();
            if (!SymbolTable.ToBool(value)) {
                if (labels.TryGetValue((string)instruction.Parameter, out var line)) { currentInstruction = line; }
            }
        }
        void RunLess() {
            var operand2 = operandStack.Pop();
            var operand1 = operandStack.Pop();
            operandStack.Push(SymbolTable.ToNumber(operand1) < SymbolTable.ToNumber(operand2));
        }
        void RunLessEqual() {
            var operand2 = operandStack.Pop();
            var operand1 = operandStack.Pop();
            operandStack.Push(SymbolTable.ToNumber(operand1) <= SymbolTable.ToNumber(operand2));
        }
        void RunLoad(EasyInstruction instruction) {
            var value = symbolTable.GetVariable(instruction.Parameter as string);
            operandStack.Push(value);
        }
        /// <summary>
        /// Array elements are stored as ordinary variables under a composed name. For example, a
        /// with indices 1 and "x" becomes a[1,"x"], so a leading "_" still marks an array as
        /// temporary.
        /// </summary>
        void RunLoadArray(EasyInstruction instruction) {
            var indices = ReadArrayIndices();
            var name = (instruction.Parameter as string) + "[" + string.Join(",", indices) + "]";
            var value = symbolTable.GetVariable(name);
            operandStack.Push(value);
        }
        void RunModulus() {
            var operand2 = operandStack.Pop();
            var operand1 = operandStack.Pop();
            operandStack.Push(SymbolTable.ToNumber(operand1) % SymbolTable.ToNumber(operand2));
        }
        void RunMultiply() {
            var operand2 = operandStack.Pop();
            var operand1 = operandStack.Pop();
            operandStack.Push(SymbolTable.ToNumber(operand1) * SymbolTable.ToNumber(operand2));
        }
        void RunNegate() {
            var operand = operandStack.Pop();
            operandStack.Push(-SymbolTable.ToNumber(operand));
        }
        void RunNot() {
            var operand = operandStack.Pop();
            operandStack.Push(!SymbolTable.ToBool(operand));
        }
        void RunNotEqual() {
            var operand2 = operandStack.Pop();
            var operand1 = operandStack.Pop();
            operandStack.Push(!SymbolTable.AreEqual(operand1, operand2));
        }
        void RunOr() {
            var operand2 = operandStack.Pop();
            var operand1 = operandStack.Pop();
            operandStack.Push(SymbolTable.ToBool(operand1) || SymbolTable.ToBool(operand2));
        }
        void RunPop() => operandStack.Pop();
        void RunPushBool(EasyInstruction instruction) {
            var value = (bool)instruction.Parameter;
            operandStack.Push(value);
        }
        void RunPushDouble(EasyInstruction instruction) {
            var value = (double)instruction.Parameter;
            operandStack.Push(value);
        }
        /// <summary>
        /// The int is pushed unconverted; it only becomes a double when stored through SetVariable
        /// or passed through a ToNumber-based operator.
        /// </summary>
        void RunPushInt(EasyInstruction instruction) {
            var value = (int)instruction.Parameter;
            operandStack.Push(value);
        }
        void RunPushLocalizableString(EasyInstruction instruction) {
            var text = (string)instruction.Parameter;
            // The raw token text is trimmed by two characters at the front and one at the end, and
            // the literal two-character sequence \n becomes a newline. The result is used as the
            // string-table key, and it is pushed unchanged when no table is set.
            text = text.Substring(2, text.Length - 3);
            text = text.Replace("\\n", "\n");
            operandStack.Push(stringTable?.GetString(text) ?? text);
        }
        void RunPushNull() => operandStack.Push(null);
        void RunPushString(EasyInstruction instruction) {
            var text = (string)instruction.Parameter;
            // The surrounding delimiter characters are removed. \n is the only escape translated.
            text = text.Substring(1, text.Length - 2);
            text = text.Replace("\\n", "\n");
            operandStack.Push(text);
        }
        /// <summary>
        /// Storing a null value deletes the variable through SetVariable.
        /// </summary>
        void RunStore(EasyInstruction instruction) {
            var value = operandStack.Pop();
            symbolTable.SetVariable(instruction.Parameter as string, value);
        }
        void RunStoreArray(EasyInstruction instruction) {
            // The value sits above the index block, so it must be popped before ReadArrayIndices
            // reads the count.
            var value = operandStack.Pop();
            var indices = ReadArrayIndices();
            var name = (instruction.Parameter as string) + "[" + string.Join(",", indices) + "]";
            symbolTable.SetVariable(name, value);
        }
        void RunSubtract() {
            var operand2 = operandStack.Pop();
            var operand1 = operandStack.Pop();
            operandStack.Push(SymbolTable.ToNumber(operand1) - SymbolTable.ToNumber(operand2));
        }
    }
}
