/*
 * Compiles a small EasyScript program through a preprocessor and runs it on a VirtualMachine, then
 * checks the variables it leaves. Run registers two host functions and a string table, drains the
 * coroutine and counts its steps. The other tests check where compile errors are reported, that a
 * machine keeps working after a failed or abandoned run, and that a program written to bytecode
 * and read back behaves the same.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EasyScript;
using Xunit;

namespace Game.Tests
{
    public class EasyScriptTests
    {
        // The included part sets up the counters the main script uses.
        private const string Library = "i = 0;\n_temp = 1;";

        /// <summary>
        /// Traced: the loop sets a[0] to a[3] to 0, 2, 4, 6 and stops at i 4, so total is 2 + 6 = 8
        /// and the do loop lowers it to 5. The goto loop leaves count at 3. In text, 10 % 4 is 2
        /// and 9 / 2 * 2 is 9, so division is not whole-number. neg is -5 + 3 = -2. Only "hello" is
        /// in the string table, so "bye" stays as written. exit stops before after is set.
        /// </summary>
        private const string Main = @"#include ""lib.es""
while (true)
{
    a[i] = i * 2;
    i = i + 1;
    if (i >= 4) break;
}
total = a[1] + a[3];
do { total = total - 1; } while (total > 5);
count = 0;
again:
count = count + 1;
if (count < 3) goto again; else done = true;
text = ""n"" + count + ""="" + (10 % 4) + "","" + 9 / 2 * 2;
neg = -total + Add(1, 2);
cmp = ""a"" == ""a"" && 2 != 3 && 1 <= 1 && !(2 < 1) && (1 > 2 || 2 >= 2);
waited = Wait(2);
greet = @""hello"";
other = @""bye"";
exit;
after = 1;
";

        private static EasyProgram Compile()
        {
            // The resolver gives the library text only for "lib.es" and null for any other
            // include.
            var preprocessor = new EasyPreProcessor(name => name == "lib.es" ? Library : null);
            return EasyProgram.FromEasy(Main, "main.es", preprocessor);
        }

        // Waits the given number of frames and gives back "waited" as its value.
        private static IEnumerator Wait(object[] parameters)
        {
            // Script numbers arrive as doubles, so the frame count is compared as a double.
            for (var i = 0; i < (double)parameters[0]; i++)
            {
                yield return null;
            }
            yield return "waited";
        }

        private static VirtualMachine Run(EasyProgram program, out int steps)
        {
            var vm = new VirtualMachine();
            // Both arguments are cast to double because script numbers are doubles.
            vm.RegisterFunction("Add", parameters => (double)parameters[0] + (double)parameters[1]);
            vm.RegisterFunction("Wait", Wait);
            vm.SetStringTable(new StringTable(new Dictionary<string, string> { { "hello", "ola" } }));
            steps = 0;
            var run = vm.ExecuteCoroutine(program);
            // Each MoveNext is one step; with Wait(2) the program is expected to take three.
            while (run.MoveNext())
            {
                steps++;
            }
            return vm;
        }

        [Fact]
        public void ProgramRunsEveryStatementKind()
        {
            int steps;
            var vm = Run(Compile(), out steps);

            Assert.Equal(6d, vm.GetVar("a[3]"));
            Assert.Equal(5d, vm.GetVar("total"));
            Assert.Equal(3d, vm.GetVar("count"));
            Assert.Equal(true, vm.GetVar("done"));
            Assert.Equal("n3=2,9", vm.GetVar("text"));
            Assert.Equal(-2d, vm.GetVar("neg"));
            Assert.Equal(true, vm.GetVar("cmp"));
            Assert.Equal("waited", vm.GetVar("waited"));
            Assert.Equal(3, steps);
            Assert.Equal("ola", vm.GetVar("greet"));
            Assert.Equal("bye", vm.GetVar("other"));
            Assert.Null(vm.GetVar("after"));
            // A variable starting with an underscore, set in the included part, is expected not to
            // be readable afterwards.
            Assert.Null(vm.GetVar("_temp"));
        }

        [Fact]
        public void CompileErrorsReachTheCallbackWithTheirPlace()
        {
            var errors = new List<string>();
            CompilerErrorCallback callback = (message, file, line, column) => errors.Add(file + ":" + line + ":" + column);

            // Each source has one error on its second line; FromEasy returns null and reports it
            // through the callback.
            Assert.Null(EasyProgram.FromEasy("x = 1;\ny = ;", "parse.es", null, callback));
            Assert.Null(EasyProgram.FromEasy("x = 1;\n  $", "lex.es", null, callback));

            // Lines count from 1 and columns from 0: the ';' at index 4 of "y = ;" gives 2:4 and
            // the '$' after two spaces gives 2:2.
            Assert.Equal(new[] { "parse.es:2:4", "lex.es:2:2" }, errors);
        }

        [Fact]
        public void AFailedOrAbandonedRunLetsTheNextRunGoOn()
        {
            var vm = new VirtualMachine();
            vm.RegisterFunction("Fail", parameters => throw new InvalidOperationException());
            vm.RegisterFunction("Wait", Wait);

            // The host function's exception comes out of ExecuteImmediate.
            Assert.Throws<InvalidOperationException>(() => vm.ExecuteImmediate(EasyProgram.FromEasy("Fail();", "fail.es")));
            var run = vm.ExecuteCoroutine(EasyProgram.FromEasy("Wait(5);", "wait.es"));
            run.MoveNext();
            ((IDisposable)run).Dispose();
            vm.ExecuteImmediate(EasyProgram.FromEasy("x = 1;", "next.es"));

            Assert.Equal(1d, vm.GetVar("x"));
        }

        [Fact]
        public void ByteCodeGivesAProgramThatRunsTheSame()
        {
            var program = Compile();
            var loaded = EasyProgram.FromByteCode(program.ToByteCode());

            // Read back from bytecode, the program must give the same assembly listing and leave
            // the same variables.
            Assert.Equal(program.ToAsm(), loaded.ToAsm());
            int steps;
            Assert.Equal(Run(program, out steps).GetVariables(), Run(loaded, out steps).GetVariables());
        }
    }
}
