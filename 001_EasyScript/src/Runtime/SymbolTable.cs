/*
 * Holds a script's named values and host functions, and defines how loosely typed values convert.
 * Names beginning with "_" are kept in a separate temporaries dictionary, which the virtual
 * machine clears after each run, while other names persist. Lookups for unknown names return null
 * and raise the optional not-found callbacks. The static helpers set the language's coercion
 * rules: numbers are doubles, booleans count as 0 or 1, and any other type becomes 0 or false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace EasyScript {
    public class SymbolTable {
        readonly Dictionary<string, FunctionSymbol> functions = new Dictionary<string, FunctionSymbol>();
        readonly Dictionary<string, object> temporaries = new Dictionary<string, object>();
        readonly Dictionary<string, object> variables = new Dictionary<string, object>();
        /// <summary>
        /// Invoked with the missing name whenever a lookup fails; the caller still receives null.
        /// </summary>
        public Action<string> FunctionNotFound;
        public Action<string> VariableNotFound;
        public static bool AreEqual(object a, object b) {
            if (ReferenceEquals(a, b)) { return true; }
            if ((a == null) || (b == null)) { return false; }
            // Equality goes through object.Equals, so a boxed bool and a boxed double never
            // compare equal.
            return a.Equals(b);
        }
        public static string ConvertToString(object value) {
            if (value == null) { return string.Empty; }
            return value.ToString();
        }
        public static bool ToBool(object value) {
            if (value == null) { return false; }
            if (value is bool) { return (bool)value; }
            // Only positive numbers are true, so 0 and -1 are both false. Strings and other
            // objects are always false.
            if (value is double) { return (double)value > 0; }
            return false;
        }
        public static double ToNumber(object value) {
            if (value == null) { return 0; }
            if (value is double) { return (double)value; }
            // true becomes 1 and false becomes 0. Strings, including numeric text such as "5",
            // become 0.
            if (value is bool) {
                if ((bool)value == false) { return 0; }
                return 1;
            }
            return 0;
        }
        public object CallFunction(string name, object[] parameters) {
            if (name == null) { return null; }
            // Functions are invoked with the already-collected argument array; a missing function
            // yields null after the callback runs.
            if (functions.TryGetValue(name, out var func)) { return func(parameters); }
            if (FunctionNotFound != null) { FunctionNotFound(name); }
            return null;
        }
        public void ClearFunctions() => functions.Clear();
        public void ClearTemporaries() => temporaries.Clear();
        /// <summary>
        /// Clearing variables also clears temporaries; ClearTemporaries alone leaves the persistent
        /// variables in place.
        /// </summary>
        public void ClearVariables() {
            variables.Clear();
            temporaries.Clear();
        }
        public Dictionary<string, object> GetTemporaryVariables() => temporaries;
        public object GetVariable(string name) {
            if (name == null) { return null; }
            // A leading underscore chooses the store. The same name is never looked up in both
            // dictionaries.
            if (name.StartsWith("_")) {
                if (temporaries.TryGetValue(name, out var temporary)) { return temporary; }
            } else {
                if (variables.TryGetValue(name, out var result)) { return result; }
            }
            if (VariableNotFound != null) { VariableNotFound(name); }
            return null;
        }
        public Dictionary<string, object> GetVariables() => variables;
        public string ListVars() {
            var sb = new StringBuilder();
            foreach (var kvp in temporaries) { sb.AppendLine(kvp.Key + ": " + kvp.Value); }
            foreach (var kvp in variables) { sb.AppendLine(kvp.Key + ": " + kvp.Value); }
            return sb.ToString();
        }
        /// <summary>
        /// Registering an existing name replaces the previous function.
        /// </summary>
        public void RegisterFunction(string name, FunctionSymbol func) => functions[name] = func;
        public void SetVariable(string name, object value) {
            if (name == null) { return; }
            // int and float are widened to double so that stored numbers match what ToNumber and
            // the arithmetic helpers expect.
            if (value is int) { value = (double)((int)value); } else if (value is float) { value = (double)((float)value); }
            // Storing null deletes the entry instead of keeping a null value, so a later read goes
            // down the not-found path.
            if (value == null) {
                if (name.StartsWith("_")) {
                    temporaries.Remove(name);
                } else {
                    variables.Remove(name);
                }
                return;
            }
            if (name.StartsWith("_")) {
                temporaries[name] = value;
            } else {
                variables[name] = value;
            }
        }
        public bool TryGetCoroutine(string name, out FunctionSymbol coroutine) {
            coroutine = null;
            if (name == null) { return false; }
            // A function counts as a coroutine when its target method returns IEnumerator; the
            // virtual machine then steps it instead of calling it directly.
            if (functions.TryGetValue(name, out var value) && (value.Method.ReturnType == typeof(IEnumerator))) { coroutine = value; }
            return coroutine != null;
        }
    }
}
