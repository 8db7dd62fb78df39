/*
 * Turns a token list into a tree of statement and expression nodes by recursive descent, with one
 * method per grammar rule. Each method picks its branch by peeking at the next one or two token
 * kinds and then consumes tokens strictly in order. Operator precedence comes purely from call
 * nesting: the || level calls the && level, then !, relations, + and -, then *, / and %, then
 * unary signs, then primary factors. Parse wraps the whole descent in the base class's BeginParse
 * and EndParse, so the private rule methods are only reached through it. Any unexpected token
 * raises a CompileException carrying the current file, line, column and index.
 */
using System.Collections.Generic;

namespace EasyScript
{
    // A recursive descent parser that converts a token stream into an AST. A file name may
    // be specified for exception/debugging output

    // Grammar (see ParseX methods for grammar defined in code):
    // program -> statement* 'eof'
    // statement -> assignment ';' | id call ';' | 'break' ';' | 'exit' ';' | if | while | do | label | goto | block | empty
    // block -> '{' statement* '}'
    // expr -> expr_bool
    // expr_bool -> expr_bool_term ( ( '||' expr_bool_term ) )*
    // expr_bool_term -> expr_bool_not_factor ( '&&' expr_bool_not_factor )*
    // expr_bool_not_factor -> '!' expr_relation | expr_relation
    // expr_relation -> expr_number ( relation_op expr_number )?
    // expr_number -> expr_term ((add_op expr_term))*
    // expr_term -> expr_number_signed_factor ( ( mul_op expr_number_signed_factor ) )*
    // expr_number_signed_factor -> ( ( '+' | '-' ) expr_number_factor ) | expr_number_factor
    // expr_number_factor -> 'null' | lstring | string | number | id | id call | id array | bool | '(' expr_bool ')'
    // call -> '(' expr_list? ')'
    // array -> '[' expr_list? ']'
    // expr_list -> expr_bool ( ',' expr_bool )*
    public class EasyParser : BaseParser
    {
        /// <summary>
        /// Returns a root whose statements are in source order. A syntax error propagates out as
        /// CompileException, and in that case EndParse is not reached.
        /// </summary>
        public virtual EasyAstRoot Parse(IList<Token> tokens, string file)
        {
            BeginParse(tokens, file);
            EasyAstRoot prog = ParseProgram();
            EndParse();
            return prog;
        }

        /// <summary>
        /// Parses an indexed read such as a[i, j + 1]: the id, then zero or more comma-separated
        /// bool expressions between brackets. Empty brackets a[] are accepted and give an empty
        /// Parameters list. The caller has already seen id followed by '[' before calling this.
        /// </summary>
        private ExpressionArray ParseExpressionArray()
        {
            ExpressionArray array = new ExpressionArray();
            array.Name = Match("id");
            Match("[");
            if (LookAhead(1) != "]")
            {
                array.Parameters.Add(ParseExpressionBool());
                while (LookAhead(1) == ",")
                {
                    Match(",");
                    array.Parameters.Add(ParseExpressionBool());
                }
            }
            Match("]");
            return array;
        }

        private Expression ParseExpressionBool()
        {
            // expr_bool -> expr_bool_term ( ( '||' expr_bool_term ) )*
            Expression factor1 = ParseExpressionBoolTerm();
            // Folds the chain left-associatively. For a || b || c, the first pass builds Or(a, b)
            // and the second wraps it as Or(Or(a, b), c). With no || present, the single term is
            // returned unwrapped, so no Or node is created.
            ExpressionOr or = null;
            while (LookAhead(1) == "||")
            {
                Match("||");
                // On the first pass or is still null, so the left operand is the first term; on
                // later passes it is the tree built so far.
                Expression factor1Temp = or ?? factor1;
                Expression factor2 = ParseExpressionBoolTerm();
                ExpressionOr orTemp = new ExpressionOr();
                orTemp.Left = factor1Temp;
                orTemp.Right = factor2;
                or = orTemp;
            }
            return or ?? factor1;
        }

        private Expression ParseExpressionBoolTerm()
        {
            // expr_bool_term -> expr_bool_not_factor ( '&&' expr_bool_not_factor )*
            Expression factor1 = ParseExpressionNotFactor();
            // Uses the same left fold as ParseExpressionBool one level tighter, so a || b && c
            // parses as Or(a, And(b, c)).
            ExpressionAnd and = null;
            while (LookAhead(1) == "&&")
            {
                Match("&&");
                Expression factor1Temp = and ?? factor1;
                Expression factor2 = ParseExpressionNotFactor();
                ExpressionAnd andTemp = new ExpressionAnd();
                andTemp.Left = factor1Temp;
                andTemp.Right = factor2;
                and = andTemp;
            }
            return and ?? factor1;
        }

        /// <summary>
        /// Parses id(args) into a call node, used both inside expressions and as a statement. The
        /// argument list may be empty, as in f(). Each argument is a full bool expression, so f(a
        /// || b, c + 1) yields two parameters.
        /// </summary>
        private ExpressionFunction ParseExpressionFunction()
        {
            ExpressionFunction function = new ExpressionFunction();
            function.Name = Match("id");
            Match("(");
            if (LookAhead(1) != ")")
            {
                function.Parameters.Add(ParseExpressionBool());
                while (LookAhead(1) == ",")
                {
                    Match(",");
                    function.Parameters.Add(ParseExpressionBool());
                }
            }
            Match(")");
            return function;
        }

        /// <summary>
        /// The ! applies to one relation, not a whole &amp;&amp; chain: !a &amp;&amp; b becomes
        /// And(Not(a), b), while !a == b becomes Not(Equal(a, b)). Because the operand goes
        /// straight to ParseExpressionRelation, which has no case for '!', !!a only parses when
        /// written as !(!a).
        /// </summary>
        private Expression ParseExpressionNotFactor()
        {
            // expr_bool_not_factor -> '!' expr_relation | expr_relation
            if (LookAhead(1) == "!")
            {
                Match("!");
                ExpressionNot not = new ExpressionNot();
                not.Expression = ParseExpressionRelation();
                return not;
            }
            else
            {
                return ParseExpressionRelation();
            }
        }

        private Expression ParseExpressionNumber()
        {
            // expr_number -> expr_term ((add_op expr_term))*
            Expression factor1 = ParseExpressionNumberTerm();
            // + and - share one loop, so they have equal precedence and associate left: a - b + c
            // gives Add(Subtract(a, b), c).
            ExpressionBinary binary = null;
            while (LookAhead(1) == "+" || LookAhead(1) == "-")
            {
                Expression factor1Temp = binary ?? factor1;
                if (LookAhead(1) == "+")
                {
                    Match("+");
                    Expression factor2 = ParseExpressionNumberTerm();
                    ExpressionAdd add = new ExpressionAdd();
                    add.Left = factor1Temp;
                    add.Right = factor2;
                    binary = add;
                }
                else if (LookAhead(1) == "-")
                {
                    Match("-");
                    Expression factor2 = ParseExpressionNumberTerm();
                    ExpressionSubtract subtract = new ExpressionSubtract();
                    subtract.Left = factor1Temp;
                    subtract.Right = factor2;
                    binary = subtract;
                }
            }
            return binary ?? factor1;
        }

        /// <summary>
        /// The primary level picks a node from the kind of the next token, and literal nodes
        /// receive the raw token text returned by Match. For an id, a second token of lookahead
        /// separates a call f(...), an indexed read a[...] and a plain variable.
        /// </summary>
        private Expression ParseExpressionNumberFactor()
        {
            // expr_number_factor -> 'null' | lstring | string | number | id | id call | id array | bool | '(' expr_bool ')'
            if (LookAhead(1) == "null")
            {
                Match("null");
                return new ExpressionNull();
            }
            else if (LookAhead(1) == "lstring")
            {
                string value = Match("lstring");
                return new ExpressionLocalizableString(value);
            }
            else if (LookAhead(1) == "string")
            {
                string value = Match("string");
                return new ExpressionString(value);
            }
            else if (LookAhead(1) == "number")
            {
                string value = Match("number");
                return new ExpressionNumber(value);
            }
            else if (LookAhead(1) == "id")
            {
                if (LookAhead(2) == "(")
                {
                    return ParseExpressionFunction();
                }
                else if (LookAhead(2) == "[")
                {
                    return ParseExpressionArray();
                }
                else
                {
                    string id = Match("id");
                    return new ExpressionVariable(id);
                }
            }
            else if (LookAhead(1) == "bool")
            {
                string value = Match("bool");
                return new ExpressionBool(value);
            }
            else if (LookAhead(1) == "(")
            {
                // A parenthesised sub-expression restarts at the || level and returns the inner
                // node itself, so parentheses leave no node of their own in the tree.
                Match("(");
                Expression expr = ParseExpressionBool();
                Match(")");
                return expr;
            }
            else
            {
                // Reached when an operand is expected but something else appears, for example the
                // * in a + * b or a stray closing parenthesis.
                throw new CompileException("Expected string, number, id, bool, or ( but found " + LookAhead(1), CurrentFile, CurrentLine, CurrentColumn, CurrentIndex);
            }
        }

        private Expression ParseExpressionNumberTerm()
        {
            // expr_term -> expr_number_signed_factor ( ( mul_op expr_number_signed_factor ) )*
            Expression factor1 = ParseExpressionSignedFactor();
            // Each operand of ParseExpressionNumber comes from here, so *, / and % bind tighter
            // than + and -. For example, a + b * c gives Add(a, Multiply(b, c)), and a / b % c
            // gives Mod(Divide(a, b), c).
            ExpressionBinary binary = null;
            while (LookAhead(1) == "*" || LookAhead(1) == "/" || LookAhead(1) == "%")
            {
                Expression factor1Temp = binary ?? factor1;
                if (LookAhead(1) == "*")
                {
                    Match("*");
                    Expression factor2 = ParseExpressionSignedFactor();
                    ExpressionMultiply multiply = new ExpressionMultiply();
                    multiply.Left = factor1Temp;
                    multiply.Right = factor2;
                    binary = multiply;
                }
                else if (LookAhead(1) == "/")
                {
                    Match("/");
                    Expression factor2 = ParseExpressionSignedFactor();
                    ExpressionDivide divide = new ExpressionDivide();
                    divide.Left = factor1Temp;
                    divide.Right = factor2;
                    binary = divide;
                }
                else if (LookAhead(1) == "%")
                {
                    Match("%");
                    Expression factor2 = ParseExpressionSignedFactor();
                    ExpressionMod mod = new ExpressionMod();
                    mod.Left = factor1Temp;
                    mod.Right = factor2;
                    binary = mod;
                }
            }
            return binary ?? factor1;
        }

        /// <summary>
        /// Both sides are additive expressions, so a + 1 == b * 2 compares the two sums. At most
        /// one comparison is taken, so relations do not chain. After a &lt; b, a second &lt; is
        /// left unconsumed for the caller, and in x = a &lt; b &lt; c; parsing then fails where the
        /// ; is expected.
        /// </summary>
        private Expression ParseExpressionRelation()
        {
            Expression factor1 = ParseExpressionNumber();
            if (LookAhead(1) == "==")
            {
                Match("==");
                Expression factor2 = ParseExpressionNumber();
                ExpressionEqual equal = new ExpressionEqual();
                equal.Left = factor1;
                equal.Right = factor2;
                return equal;
            }
            else if (LookAhead(1) == "!=")
            {
                Match("!=");
                Expression factor2 = ParseExpressionNumber();
                ExpressionNotEqual notEqual = new ExpressionNotEqual();
                notEqual.Left = factor1;
                notEqual.Right = factor2;
                return notEqual;
            }
            else if (LookAhead(1) == ">")
            {
                Match(">");
                Expression factor2 = ParseExpressionNumber();
                ExpressionGreater greater = new ExpressionGreater();
                greater.Left = factor1;
                greater.Right = factor2;
                return greater;
            }
            else if (LookAhead(1) == "<")
            {
                Match("<");
                Expression factor2 = ParseExpressionNumber();
                ExpressionLess less = new ExpressionLess();
                less.Left = factor1;
                less.Right = factor2;
                return less;
            }
            else if (LookAhead(1) == ">=")
            {
                Match(">=");
                Expression factor2 = ParseExpressionNumber();
                ExpressionGreaterEqual greaterEqual = new ExpressionGreaterEqual();
                greaterEqual.Left = factor1;
                greaterEqual.Right = factor2;
                return greaterEqual;
            }
            else if (LookAhead(1) == "<=")
            {
                Match("<=");
                Expression factor2 = ParseExpressionNumber();
                ExpressionLessEqual lessEqual = new ExpressionLessEqual();
                lessEqual.Left = factor1;
                lessEqual.Right = factor2;
                return lessEqual;
            }
            else
            {
                return factor1;
            }
        }

        /// <summary>
        /// A sign applies to a single primary, not to a product: -a * b is Multiply(Negate(a), b),
        /// and -2 is Negate of the number 2 rather than a negative literal. A leading + is dropped
        /// without creating a node. Signs do not stack, because the operand goes straight to
        /// ParseExpressionNumberFactor, so --a fails to parse.
        /// </summary>
        private Expression ParseExpressionSignedFactor()
        {
            // expr_number_signed_factor -> ( ( '+' | '-' ) expr_number_factor ) | expr_number_factor
            if (LookAhead(1) == "+")
            {
                Match("+");
                return ParseExpressionNumberFactor();
            }
            else if (LookAhead(1) == "-")
            {
                Match("-");
                Expression factor = ParseExpressionNumberFactor();
                ExpressionNegate negate = new ExpressionNegate();
                negate.Expression = factor;
                return negate;
            }
            else
            {
                return ParseExpressionNumberFactor();
            }
        }

        private EasyAstRoot ParseProgram()
        {
            EasyAstRoot prog = new EasyAstRoot();
            // Statements are collected until the eof token; the final Match then consumes it.
            while (LookAhead(1) != "eof")
            {
                prog.Statements.Add(ParseStatement());
            }
            Match("eof");
            return prog;
        }

        /// <summary>
        /// Dispatches on the first token and, for identifiers, on the second. An id followed by =
        /// is a variable assignment, by [ an element assignment, and by ( a call statement. A bare
        /// expression such as a + 1; is not a statement and falls through to the final
        /// CompileException.
        /// </summary>
        private Statement ParseStatement()
        {
            // statement -> 'id' assign | 'id' call ';' | 'break' ';' | 'exit' ';'
            //              | block | ifStatement | whileStatement | doStatement
            //              | 'labelname:' | 'goto' id ';' | ';'
            if (LookAhead(1) == "id")
            {
                if (LookAhead(2) == "=")
                {
                    return ParseStatementAssignVariable();
                }
                else if (LookAhead(2) == "[")
                {
                    return ParseStatementAssignArray();
                }
                else if (LookAhead(2) == "(")
                {
                    return ParseStatementFunction();
                }
                else
                {
                    throw new CompileException("Expected assignment, or function call but found " + LookAhead(2), CurrentFile, CurrentLine, CurrentColumn, CurrentIndex);
                }
            }
            else if (LookAhead(1) == "break")
            {
                return ParseStatementBreak();
            }
            else if (LookAhead(1) == "exit")
            {
                return ParseStatementExit();
            }
            else if (LookAhead(1) == "if")
            {
                return ParseStatementIf();
            }
            else if (LookAhead(1) == "while")
            {
                return ParseStatementWhile();
            }
            else if (LookAhead(1) == "do")
            {
                return ParseStatementDo();
            }
            else if (LookAhead(1) == "label")
            {
                // A label arrives as a single token whose text includes the trailing colon, and no
                // ; follows it.
                return ParseStatementLabel();
            }
            else if (LookAhead(1) == "goto")
            {
                return ParseStatementGoto();
            }
            else if (LookAhead(1) == "{")
            {
                return ParseStatementBlock();
            }
            else if (LookAhead(1) == ";")
            {
                return ParseStatementEmpty();
            }

            throw new CompileException("Expected if, assignment, function call, or block but found " + LookAhead(1), CurrentFile, CurrentLine, CurrentColumn, CurrentIndex);
        }

        /// <summary>
        /// Parses a[i, j] = expr; reading the index list the same way as ParseExpressionArray, so
        /// a[] = x; is accepted with no indices.
        /// </summary>
        private Statement ParseStatementAssignArray()
        {
            StatementAssignArray assign = new StatementAssignArray();
            assign.Id = Match("id");
            Match("[");
            if (LookAhead(1) != "]")
            {
                assign.Indices.Add(ParseExpressionBool());
                while (LookAhead(1) == ",")
                {
                    Match(",");
                    assign.Indices.Add(ParseExpressionBool());
                }
            }
            Match("]");
            Match("=");
            assign.Expression = ParseExpressionBool();
            Match(";");
            return assign;
        }

        private Statement ParseStatementAssignVariable()
        {
            StatementAssignVariable assign = new StatementAssignVariable();
            assign.Id = Match("id");
            Match("=");
            // The right side is a full || level expression, so x = a > 0 && b; stores the combined
            // boolean result.
            assign.Expression = ParseExpressionBool();
            Match(";");
            return assign;
        }

        private Statement ParseStatementBlock()
        {
            StatementBlock block = new StatementBlock();
            Match("{");
            // An unclosed block fails when eof is reached, because ParseStatement has no case for
            // eof and throws instead of looping forever.
            while (LookAhead(1) != "}")
            {
                block.Statements.Add(ParseStatement());
            }
            Match("}");
            return block;
        }

        private Statement ParseStatementBreak()
        {
            StatementBreak breakStatement = new StatementBreak();
            Match("break");
            Match(";");
            return breakStatement;
        }

        /// <summary>
        /// The body is a single statement, commonly a block. The trailing ; after while (cond) is
        /// required, unlike in a while loop.
        /// </summary>
        private Statement ParseStatementDo()
        {
            StatementDo doStatement = new StatementDo();
            Match("do");
            doStatement.Statement = ParseStatement();
            Match("while");
            Match("(");
            doStatement.Condition = ParseExpressionBool();
            Match(")");
            Match(";");
            return doStatement;
        }

        private Statement ParseStatementEmpty()
        {
            Match(";");
            return new StatementEmpty();
        }

        private Statement ParseStatementExit()
        {
            StatementExit exit = new StatementExit();
            Match("exit");
            Match(";");
            return exit;
        }

        private Statement ParseStatementFunction()
        {
            StatementFunction call = new StatementFunction();
            call.Function = ParseExpressionFunction();
            Match(";");
            return call;
        }

        private Statement ParseStatementGoto()
        {
            StatementGoto gotoStatement = new StatementGoto();
            Match("goto");

            // Only a plain identifier may follow goto; anything else reaches the specific
            // "Expected id" error below.
            if (LookAhead(1) == "id")
            {
                gotoStatement.Name = Match("id");
                Match(";");
                return gotoStatement;
            }

            throw new CompileException("Expected id but found " + LookAhead(1), CurrentFile, CurrentLine, CurrentColumn, CurrentIndex);
        }

        /// <summary>
        /// An else binds to the nearest if. A nested ParseStatement consumes an else that follows
        /// its own true branch before control returns here, so in if (a) if (b) x(); else y(); the
        /// y() call belongs to the inner if.
        /// </summary>
        private Statement ParseStatementIf()
        {
            StatementIf ifStatement = new StatementIf();
            Match("if");
            Match("(");
            ifStatement.Condition = ParseExpressionBool();
            Match(")");
            ifStatement.TrueStatement = ParseStatement();

            if (LookAhead(1) == "else")
            {
                Match("else");
                ifStatement.FalseStatement = ParseStatement();
            }
            return ifStatement;
        }

        private Statement ParseStatementLabel()
        {
            StatementLabel label = new StatementLabel();
            string result = Match("label");
            // Drops the last character, the colon, so a label token start: yields the name start.
            string name = result.Substring(0, result.Length - 1);
            label.Name = name;
            return label;
        }

        /// <summary>
        /// The body is one statement, and no ; follows the closing parenthesis unless the body is
        /// the empty statement.
        /// </summary>
        private Statement ParseStatementWhile()
        {
            StatementWhile whileStatement = new StatementWhile();
            Match("while");
            Match("(");
            whileStatement.Condition = ParseExpressionBool();
            Match(")");
            whileStatement.Statement = ParseStatement();
            return whileStatement;
        }
    }
}
