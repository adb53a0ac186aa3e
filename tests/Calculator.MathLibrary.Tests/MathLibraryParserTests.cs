/*
 * Evaluate parses an expression string to a double and reports an ErrorCode through its out
 * parameter. These cases check precedence, associativity, parentheses, factorial,
 * semicolon-separated function arguments and a decimal comma, and that malformed text gives
 * SyntaxError while illegal arithmetic gives NaN.
 */
using static Calculator.MathLibrary.MathLibraryParser;

namespace Calculator.MathLibrary.Tests;

/// <summary>
/// Tests of expression evaluation and its error codes.
/// </summary>
public class MathLibraryParserTests
{
    [Fact]
    public void EvaluatesExpression()
    {
        Assert.Equal(7, Evaluate("1 + 2 * 3", out var error));
        Assert.Equal(ErrorCode.Ok, error);
    }

    /// <summary>
    /// Worked precedence: in 2+3*4^2, 4^2 is 16, times 3 is 48, plus 2 gives 50; 2^3^2 groups as
    /// 2^(3^2), which is 2^9 or 512, whereas left grouping would give 64.
    /// </summary>
    [Theory]
    [InlineData("2+3*4^2", 50)]                      // precedence
    [InlineData("10-4-3", 3)]                        // left-associative -
    [InlineData("2^3^2", 512)]                       // right-associative ^
    [InlineData("(1+2)*3", 9)]                       // parentheses
    [InlineData("2*-3", -6)]                         // signed number after an operator
    [InlineData("2*3!", 12)]                         // factorial
    [InlineData("ROOT(27;3)", 3)]
    [InlineData("ROOT(RND(16;16);ROOT(4;2))", 4)]    // nested functions
    [InlineData("1,5+1", 2.5)]                       // decimal comma
    public void FollowsRules(string expression, double expected)
    {
        Assert.Equal(expected, Evaluate(expression, out var error));
        Assert.Equal(ErrorCode.Ok, error);
    }

    [Theory]
    [InlineData("", ErrorCode.SyntaxError)]
    [InlineData("2 3", ErrorCode.SyntaxError)]
    [InlineData("(1+2", ErrorCode.SyntaxError)]
    [InlineData("1+2)", ErrorCode.SyntaxError)]
    [InlineData("ROOT(4)", ErrorCode.SyntaxError)]
    [InlineData("1/0", ErrorCode.NaN)]
    [InlineData("5%0", ErrorCode.NaN)]
    [InlineData("3.5!", ErrorCode.NaN)]
    [InlineData("ROOT(-4;2)", ErrorCode.NaN)]
    public void ReportsErrorWithNaN(string expression, ErrorCode expected)
    {
        // Every failing case, syntax or arithmetic, returns NaN as the value; only the error code
        // tells them apart.
        Assert.Equal(double.NaN, Evaluate(expression, out var error));
        Assert.Equal(expected, error);
    }
}
