using System.Globalization;
using System.Text.RegularExpressions;

namespace Calculator.MathLibrary;

/// <summary>
/// Delegate for mathematical operations.
/// 
/// </summary>
/// <param name="a">Operand.</param>
/// <param name="b">Operand, may not have any influence on operation, but has significance for other type of operations (emptiness of the parameter does not mean operation cannot be completed).</param>
/// <returns>Result of mathematical operations.</returns>
public delegate double Operation(double a, double b);

/// <summary>
/// Library for evaluating expressions.
/// </summary>
public static class MathLibraryParser
{
    /// <summary>
    /// Error codes for evaluation of expressions.
    /// </summary>
    public enum ErrorCode
    {
        Ok,         // No error
        SyntaxError,// Expression has bad syntax
        NaN         // Result is not a number
    }

    /// <summary>
    /// Evaluates expression. 
    /// Possible operators are: Addition '+', Subtraction '-', Multiplication '*', Division '/', Power '^', Modulo '%', Factorial '!'
    /// Possible functions are: RND(a; b), ROOT(a; b)
    /// out ErrorCode error is set to ErrorCode.Ok if there is no error.
    /// If error is set to ErrorCode.SyntaxError then expression must be wrong and result of function is double.NaN.
    /// If error is set to ErrorCode.NaN then expression tried to do illegal operation (dividing by 0, taking even root of negative number...) and result of function is double.NaN.
    /// </summary>
    /// <param name="expression">Expression to evaluate.</param>
    /// <param name="error">Is set to ErrorCode.Ok if there is no error.
    /// Is set to ErrorCode.SyntaxError if expression has bad syntax.
    /// Is set to ErrorCode.NaN if result is not a number.</param>
    /// <returns>Value of function. double.NaN if error != ErrorCode.Ok.</returns>
    public static double Evaluate(string expression, out ErrorCode error)
    {
        error = ErrorCode.Ok;
        Stack<double> numbers = new Stack<double>();

        // Most syntax errors are found here, before any arithmetic runs.
        List<string> postfix = ToPostfix(expression, out error);

        double result = double.NaN;
        if (error != ErrorCode.Ok) return result;

        foreach (string part in postfix)
        {
            int index = 0;
            double curResult = double.NaN;
            // The length check keeps signed numbers such as "-3" from being read as the '-'
            // operator, which the operator pattern would match at their first character.
            if (part.Length == 1 && IsOperator(part, ref index))
            {
                Operation? operation = GetOperation(part[0]);
                if (operation == null)
                {
                    error = ErrorCode.SyntaxError;
                    return result;
                }
                // '!' is the only unary operator and takes one value. With an empty stack it falls
                // through to the binary branch, which reports SyntaxError.
                if (part[0] == '!' && numbers.Count > 0)
                {
                    double temp = numbers.Pop();
                    curResult = operation(temp, 0);
                }
                else
                {
                    if(numbers.Count < 2)
                    {
                        error = ErrorCode.SyntaxError;
                        return result;
                    }
                    // The top of the stack is the right operand. For "10 4 -", a = 4 and b = 10,
                    // so Sub(10, 4) = 6.
                    double a = numbers.Pop();
                    double b = numbers.Pop();
                    curResult = operation(b, a);
                }
                // Any NaN from an operation ends evaluation with ErrorCode.NaN. Infinities are
                // kept as values.
                if (double.IsNaN(curResult))
                {
                    error = ErrorCode.NaN;
                    return result;
                }
                numbers.Push(curResult);
            }
            else if (IsFunction(part, ref index))
            {
                // The token is the call text without its ')', e.g. "ROOT(27;3". Its arguments are
                // evaluated only now.
                curResult = EvaluateFunction(part, out error);
                if (error != ErrorCode.Ok || double.IsNaN(curResult)) return result;
                numbers.Push(curResult);
            }
            else
            {
                // Commas were already turned into '.', so the invariant culture reads every
                // decimal point. A token that fails to parse gives ErrorCode.NaN, not SyntaxError.
                if(double.TryParse(part.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out curResult))
                {
                    numbers.Push(curResult);
                }
                else
                {
                    error = ErrorCode.NaN;
                    return result;
                }
            }
        }

        // The top of the stack holds the value of the whole expression.
        result = numbers.Pop();
        return result;
    }

    /// <summary>
    /// Converts expression in infix notation to postfix notation.
    /// </summary>
    /// <param name="expression">Expression in infix notation.</param>
    /// <param name="error">Return value. Error code.</param>
    /// <returns>Expression in postfix notation.</returns>
    private static List<string> ToPostfix(string expression, out ErrorCode error)
    {
        error = ErrorCode.Ok;
        List<string> postfix = new List<string>();
        Stack<char> operators = new Stack<char>();

        // Commas become decimal points, so "1,5" reads as 1.5. Function arguments are separated by
        // ';', so the two don't clash.
        expression = expression.Trim().Replace(',', '.');

        int index = 0;
        // True means an operand is expected next. It starts true so input may open with a number,
        // '(' or a function, and a leading sign belongs to the number.
        bool wasPreviousOperator = true;

        // Parentheses are tested on the raw character, so whitespace is skipped only where a
        // number, operator or function match consumes it.
        while (index < expression.Length)
        {
            int first = index;
            // Numbers are tried before operators because the number pattern includes a sign. Where
            // an operand is expected, "-3" is a negative number, as in "2*-3".
            if (IsDouble(expression, ref index))
            {
                if (wasPreviousOperator)
                {
                    postfix.Add(expression.Substring(first, index - first).Trim());
                }
                else
                {
                    // After an operand, a signed match is really a binary operator: in "1-2" the
                    // match "-2" becomes '-' and "2". An unsigned number here, as in "2 3", is a
                    // syntax error.
                    string toAdd = expression.Substring(first, index - first).Trim();
                    if(toAdd[0] == '-' || toAdd[0] == '+')
                    {
                        AddOperator(ref operators, ref postfix, toAdd[0]);
                        postfix.Add(toAdd.Substring(1, toAdd.Length - 1));
                    }
                    else
                    {
                        error = ErrorCode.SyntaxError;
                        return new List<string>();
                    }
                }
                wasPreviousOperator = false;
            }
            else if (expression[index] == '(')
            {
                // There is no implicit multiplication: '(' directly after an operand, as in
                // "2(3)", is rejected.
                if (!wasPreviousOperator)
                {
                    error = ErrorCode.SyntaxError;
                    return new List<string>();
                }

                operators.Push('(');
                ++index;
            }
            else if (expression[index] == ')')
            {
                // ')' right after an operator or '(' is rejected, e.g. "()" or "1+)".
                if (wasPreviousOperator)
                {
                    error = ErrorCode.SyntaxError;
                    return new List<string>();
                }

                while (operators.Count > 0 && operators.Peek() != '(')
                    postfix.Add(operators.Pop().ToString());

                // Reaching the bottom without a '(' means the ')' is unmatched, as in "1+2)".
                if (operators.Count == 0)
                {
                    error = ErrorCode.SyntaxError;
                    return new List<string>();
                }

                // Discards the '('. wasPreviousOperator stays false because the closed group is an
                // operand.
                operators.Pop();
                ++index;
            }
            else if (IsOperator(expression, ref index))
            {
                string @operator = expression.Substring(first, index - first).Trim();

                // A binary operator or '!' with no operand before it fails. A leading minus is
                // accepted only as the sign of a number, so "-(1+2)" is rejected.
                if (wasPreviousOperator)
                {
                    error = ErrorCode.SyntaxError;
                    return new List<string>();
                }

                // '!' is postfix: it goes straight to the output after its operand and leaves
                // wasPreviousOperator false, so "3!+1" and "3!!" parse.
                if (@operator[0] != '!')
                {
                    AddOperator(ref operators, ref postfix, @operator[0]);
                    wasPreviousOperator = true;
                }
                else
                {
                    postfix.Add(@operator);
                }
            }
            else if (IsFunction(expression, ref index))
            {
                if (!wasPreviousOperator)
                {
                    error = ErrorCode.SyntaxError;
                    return new List<string>();
                }

                // index - 1 is either the '(' or the whitespace after it that the function pattern
                // consumed. Either way the depth count starts inside the call.
                int closingParenthesisIndex = FindMatchingParenthesisIndex(expression, index - 1);
                if (closingParenthesisIndex == -1)
                {
                    error = ErrorCode.SyntaxError;
                    return new List<string>();
                }
                // The whole call up to its ')' becomes one token, and EvaluateFunction parses its
                // arguments later.
                postfix.Add(expression.Substring(first, closingParenthesisIndex - first).Trim());
                index = closingParenthesisIndex + 1;
                wasPreviousOperator = false;
            }
            else
            {
                error = ErrorCode.SyntaxError;
                return new List<string>();
            }
        }

        // Ending where an operand is expected catches both empty input and a trailing binary
        // operator.
        if (wasPreviousOperator)
        {
            error = ErrorCode.SyntaxError;
            return new List<string>();
        }

        while (operators.Count > 0)
        {
            int tempIndex = 0;
            // Any '(' still on the stack is not an operator, so unclosed groups such as "(1+2" are
            // a syntax error.
            if (IsOperator(operators.Peek().ToString(), ref tempIndex))
                postfix.Add(operators.Pop().ToString());
            else
            {
                error = ErrorCode.SyntaxError;
                return new List<string>();
            }
        }

        return postfix;
    }

    /// <summary>
    /// Evaluates function.
    /// Possible functions are: RND(a; b), ROOT(a; b)
    /// If error is set to ErrorCode.SyntaxError then expression must be wrong and result of function is double.NaN.
    /// If error is set to ErrorCode.NaN then expression tried to do illegal operation (dividing by 0, taking even root of negative number...) and result of function is double.NaN.
    /// </summary>
    /// <param name="expression">Expression containing function.</param>
    /// <param name="error">Return value. Error code.</param>
    /// <returns>Value of function. double.NaN if error != ErrorCode.Ok.</returns>
    private static double EvaluateFunction(string expression, out ErrorCode error)
    {
        error = ErrorCode.Ok;
        double result = double.NaN;
        // Takes everything after the first '('. The token has no closing ')', so "ROOT(27;3" gives
        // "27;3".
        string[] arguments = SplitArguments(expression.Substring(expression.IndexOf('(') + 1, expression.Length - expression.IndexOf('(') - 1));

        // Exactly two arguments are required, and "ROOT(4)" has only one. An empty argument still
        // counts here and then fails in Evaluate.
        if(arguments.Length != 2)
        {
            error = ErrorCode.SyntaxError;
            return result;
        }

        double[] argumentValues = new double[2];

        for(int i = 0; i < arguments.Length; ++i)
        {
            // Each argument is a full expression evaluated recursively, so it may hold operators
            // and nested calls.
            argumentValues[i] = Evaluate(arguments[i], out error);
            if (error != ErrorCode.Ok) return result;

            if (double.IsNaN(argumentValues[i]))
            {
                error = ErrorCode.NaN;
                return result;
            }
        }

        // The function pattern only matches these two names, each followed directly by '('. If
        // neither applies, result stays NaN.
        if (expression.StartsWith("RND("))
            result = MathLib.Rand(argumentValues[0], argumentValues[1]);
        else if (expression.StartsWith("ROOT("))
            result = MathLib.Root(argumentValues[0], argumentValues[1]);

        // E.g. ROOT(-4;2) is Pow(-4, 0.5), which is NaN.
        if (double.IsNaN(result)) error = ErrorCode.NaN;
        return result;
    }

    /// <summary>
    /// Add operator to postfix notation.
    /// </summary>
    /// <param name="operatorStack">Stack of operators.</param>
    /// <param name="postfix">Postfix notation.</param>
    /// <param name="operator">Operator to add.</param>
    private static void AddOperator(ref Stack<char> operatorStack, ref List<string> postfix, char @operator)
    {
        // Pops stacked operators of higher precedence, or of equal precedence when the new one is
        // left-associative. So "10-4-3" gives 10 4 - 3 - = 3, while right-associative '^' gives 2
        // 3 2 ^ ^ = 512 for "2^3^2". '(' has precedence -1, so popping always stops there.
        while (operatorStack.Count > 0 && (Precedence(@operator) < Precedence(operatorStack.Peek()) ||
            (Precedence(@operator) == Precedence(operatorStack.Peek()) && WhichAssociativity(@operator) == Associativity.Left)
            ))
            postfix.Add(operatorStack.Pop().ToString());
        operatorStack.Push(@operator);
    }

    /// <summary>
    /// Checks if next part of expression is operator.
    /// When operator is found, index is set to first index after the operator.
    /// </summary>
    /// <param name="expression">Expression.</param>
    /// <param name="index">Index on which function starts parsing.</param>
    /// <returns>True if next part of expression is operator.</returns>
    private static bool IsOperator(string expression, ref int index)
    {
        if (index < expression.Length)
        {
            // \G anchors the match at index, so it never skips ahead to a later operator. index
            // also moves past trailing whitespace.
            Match m = Operators.Match(expression, index);
            if (m.Success)
            {
                index = m.Index + m.Length;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks if next part of expression is function.
    /// When function is found, index is set to first index after the function. (first index after the '(')
    /// </summary>
    /// <param name="expression">Expression.</param>
    /// <param name="index">Index on which function starts parsing.</param>
    /// <returns>True if next part of expression is function.</returns>
    private static bool IsFunction(string expression, ref int index)
    {
        if (index < expression.Length)
        {
            Match m = Functions.Match(expression, index);
            if (m.Success)
            {
                index = m.Index + m.Length;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks if next part of expression is number.
    /// When number is found, index is set to first index after the number.
    /// </summary>
    /// <param name="expression">Expression.</param>
    /// <param name="index">Index on which function starts parsing.</param>
    /// <returns>True if next part of expression is number.</returns>
    private static bool IsDouble(string expression, ref int index)
    {
        if (index < expression.Length)
        {
            Match m = Numbers.Match(expression, index);
            if (m.Success)
            {
                index = m.Index + m.Length;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Gets precedence of operator.
    /// 0 is the lowest, 3 is the highest.
    /// </summary>
    /// <param name="operator">Operator.</param>
    /// <returns>0 for lowest, 3 for highest. -1 for error</returns>
    private static int Precedence(char @operator)
    {
        switch (@operator)
        {
            case '+':
            case '-':
                return 1;
            case '*':
            case '/':
            case '%':
                return 2;
            case '^':
                return 3;
        }
        // -1 is what a '(' on the stack gets, ranking it below every operator.
        return -1;
    }

    /// <summary>
    /// Enum for associativity of operators.
    /// </summary>
    private enum Associativity
    {
        Left,
        Right,
        Unknown
    }

    /// <summary>
    /// Checks which associativity is operator.
    /// </summary>
    /// <param name="operator">Operator.</param>
    /// <returns>Associativity or Associativity.Unknown if error occured.</returns>
    private static Associativity WhichAssociativity(char @operator)
    {
        switch (@operator)
        {
            case '+':
            case '-':
            case '*':
            case '/':
            case '%':
                return Associativity.Left;
            case '^':
                return Associativity.Right;
        }
        return Associativity.Unknown;
    }

    /// <summary>
    /// Finds index of matching parenthesis.
    /// </summary>
    /// <param name="expression">Expression in which function should find parenthesis.</param>
    /// <param name="index">Index of "(" for which method should find index of matching ")".</param>
    /// <returns>Index of mathcing parenthesis; -1 if there is no matching parenthesis</returns>
    private static int FindMatchingParenthesisIndex(string expression, int index)
    {
        if(index < expression.Length)
        {
            int nested = 1;
            // Depth starts at 1 for the '(' at index. The result is -1 if depth never returns to
            // 0.
            for(int i = index + 1; i < expression.Length; ++i)
            {
                if (expression[i] == '(')
                    ++nested;
                else if (expression[i] == ')')
                {
                    --nested;
                    if (nested == 0)
                        return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Splits arguments by ';'. They can contain function calls, but nested brackets must be correct.
    /// </summary>
    /// <param name="expression">Expression</param>
    /// <returns>All arguments, each as its own string.</returns>
    private static string[] SplitArguments(string expression)
    {
        List<string> arguments = new List<string>();
        int nested = 0;
        string argument = "";
        foreach(char @char in expression)
        {
            if (@char == '(')
                ++nested;
            else if (@char == ')')
                --nested;

            // ';' splits only at depth 0, so "RND(16;16);ROOT(4;2)" gives two arguments.
            if(@char == ';' && nested == 0)
            {
                arguments.Add(argument.Trim());
                argument = "";
            }
            else
            argument += @char.ToString();
        }

        // The last argument is always added, so empty input yields one empty argument and a
        // trailing ';' yields an empty last one.
        arguments.Add(argument.Trim());

        return arguments.ToArray();
    }

    /// <summary>
    /// Returns operation based on Char operator.
    /// Operation is delegate, which operation take two doubles as parameters (b is not used in all of them) and returns double as result.
    /// </summary>
    /// <param name="operator">Operator.</param>
    /// <returns>Operation to execute</returns>
    private static Operation? GetOperation(char @operator)
    {
        switch (@operator)
        {
            case '+':
                return MathLib.Add;
            case '-':
                return MathLib.Sub;
            case '*':
                return MathLib.Mul;
            case '/':
                return MathLib.Div;
            case '^':
                return MathLib.Power;
            case '%':
                return MathLib.Mod;
            case '!':
                return MathLib.Factorial;
        }
        return null;
    }

    /// <summary>
    /// Surrounding whitespace is part of each match, which is why matched text is trimmed.
    /// </summary>
    static readonly Regex Operators = new(@"\G\s*[-+*/^%!]\s*");
    /// <summary>
    /// The sign must touch the digits. Forms like "5.", ".5" and "1e3" are accepted. "- 2" is not a
    /// number, so its '-' is read as an operator.
    /// </summary>
    static readonly Regex Numbers = new(@"\G\s*[-+]?(\d+([.,]\d*)?|[.,]\d+)([eE][-+]?\d+)?\s*");
    /// <summary>
    /// Names are upper case and must be followed directly by '('.
    /// </summary>
    static readonly Regex Functions = new(@"\G\s*((RND|ROOT)\()\s*");
}
