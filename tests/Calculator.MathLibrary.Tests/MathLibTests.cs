/*
 * Calls MathLib's static operations directly. Valid operands must give exact results, illegal
 * operands must give NaN rather than throw, and Rand must stay inside its two bounds whichever
 * order they are passed in.
 */
namespace Calculator.MathLibrary.Tests;

/// <summary>
/// Tests of MathLib, called as a library's caller calls it.
/// </summary>
public class MathLibTests
{
    [Fact]
    public void ComputesOperations()
    {
        Assert.Equal(5, MathLib.Add(2, 3));
        Assert.Equal(-1, MathLib.Sub(2, 3));
        Assert.Equal(6, MathLib.Mul(2, 3));
        Assert.Equal(2.5, MathLib.Div(5, 2));
        Assert.Equal(1, MathLib.Mod(7, 3));
        Assert.Equal(8, MathLib.Power(2, 3));
        Assert.Equal(3, MathLib.Root(9, 2));
        // An odd root of a negative radicand yields the negative real root, -3, not NaN.
        Assert.Equal(-3, MathLib.Root(-27, 3));
        Assert.Equal(120, MathLib.Factorial(5, 0));
        Assert.Equal(double.PositiveInfinity, MathLib.Factorial(double.PositiveInfinity, 0));
    }

    [Fact]
    public void IllegalOperandsGiveNaN()
    {
        Assert.Equal(double.NaN, MathLib.Div(1, 0));
        Assert.Equal(double.NaN, MathLib.Mod(5, 0));
        Assert.Equal(double.NaN, MathLib.Factorial(-1, 0));
        Assert.Equal(double.NaN, MathLib.Factorial(3.5, 0));
    }

    [Theory]
    [InlineData(1, 2)]
    [InlineData(2, 1)]
    public void RandStaysWithinBoundsInEitherOrder(double a, double b)
    {
        // One hundred draws per order of bounds; InRange is inclusive, so 1 and 2 themselves also
        // pass.
        for (int i = 0; i < 100; i++)
            Assert.InRange(MathLib.Rand(a, b), 1, 2);
    }
}
