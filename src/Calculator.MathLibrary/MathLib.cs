namespace Calculator.MathLibrary;

/// <summary>
/// Library of mathematical operations.
/// </summary>
public static class MathLib
{
    /// <summary>
    /// Returns a + b.
    /// Possible value is all doubles from interval (-infinity, +infinity)
    /// </summary>
    /// <param name="a">number a from interval (-infinity, +infinity)</param>
    /// <param name="b">number b from interval (-infinity, +infinity)</param>
    /// <returns></returns>
    public static double Add(double a, double b)
    {
        return a + b;
    }

    /// <summary>
    /// Returns a - b.
    /// Possible value is all doubles from interval (-infinity, +infinity)
    /// </summary>
    /// <param name="a">number a from interval (-infinity, +infinity)</param>
    /// <param name="b">number b from interval (-infinity, +infinity)</param>
    /// <returns></returns>
    public static double Sub(double a, double b)
    {
        return a - b;
    }

    /// <summary>
    /// Returns a * b.
    /// Possible value is all doubles from interval (-infinity, +infinity)
    /// </summary>
    /// <param name="a">number a from interval (-infinity, +infinity)</param>
    /// <param name="b">number b from interval (-infinity, +infinity)</param>
    /// <returns></returns>
    public static double Mul(double a, double b)
    {
        return a * b;
    }

    /// <summary>
    /// Returns a / b.
    /// Possible value is all doubles from interval (-infinity, +infinity)
    /// Return value is double.Nan if b == 0.
    /// </summary>
    /// <param name="a">number a from interval (-infinity, +infinity)</param>
    /// <param name="b">number b from interval (-infinity, +infinity)</param>
    /// <returns></returns>
    public static double Div(double a, double b)
    {
        // A zero divisor gives NaN instead of the IEEE infinity, so the parser reports it as
        // ErrorCode.NaN. -0 also equals 0 here.
        return b == 0 ? double.NaN : a / b;
    }

    /// <summary>
    /// Returns a factorial.
    /// Possible value is all doubles from interval [0, +infinity)
    /// b is not used. It is needed only for definition Operation delegate.
    /// Parameter a must be non-negative integer number. If it is not, method returns double.Nan.
    /// </summary>
    /// <param name="a">number a from interval [0, +infinity)</param>
    /// <param name="b">not used</param>
    /// <returns></returns>
    public static double Factorial(double a, double b)
    {
        // Starts at 1, so 0! and 1! skip the loop and return 1.
        double result = 1;
        double truncatedA = System.Math.Truncate(a);
        // Rejects fractions and negatives. NaN also returns here, because Truncate(NaN) is NaN and
        // NaN != NaN.
        if (truncatedA != a || a < 0)
            return double.NaN;

        // The loop stops once result overflows to infinity, at 171!. That is also what ends it for
        // +infinity, where i <= truncatedA never fails.
        for (int i = 2; i <= truncatedA && double.IsFinite(result); i++)
            result *= i;
        return result;
    }

    /// <summary>
    /// Returns a^b.
    /// Possible value is all doubles from interval (-infinity, +infinity)
    /// </summary>
    /// <param name="a">number a from interval (-infinity, +infinity)</param>
    /// <param name="b">number b from interval (-infinity, +infinity)</param>
    /// <returns></returns>
    public static double Power(double a, double b)
    {
        return System.Math.Pow(a, b);
    }

    /// <summary>
    /// Returns b-th root of a.
    /// Possible value is all doubles from interval (-infinity, +infinity)
    /// </summary>
    /// <param name="a">number a from interval (-infinity, +infinity)</param>
    /// <param name="b">number b from interval (-infinity, +infinity)</param>
    /// <returns></returns>
    public static double Root(double a, double b)
    {
        // Pow of a negative base with a fractional exponent is NaN, so for odd b the real root of
        // -a is negated: Root(-27, 3) = -Pow(27, 1/3) = -3. Abs is needed because -3 % 2 is -1.
        // Even b with negative a stays NaN.
        if (a < 0 && System.Math.Abs(b % 2) == 1)
            return -System.Math.Pow(-a, 1 / b);
        return System.Math.Pow(a, 1 / b);
    }

    /// <summary>
    /// Returns a modulo b.
    /// Possible value is all doubles from interval (-infinity, +infinity)
    /// </summary>
    /// <param name="a">number a from interval (-infinity, +infinity)</param>
    /// <param name="b">number b from interval (-infinity, +infinity)</param>
    /// <returns></returns>
    public static double Mod(double a, double b)
    {
        // A zero divisor gives NaN explicitly. Otherwise the result takes the sign of a, e.g. -7 %
        // 3 = -1.
        return b == 0 ? double.NaN : a % b;
    }

    /// <summary>
    /// Returns random number between a and b.
    /// Possible value is all doubles from interval (-infinity, +infinity)
    /// </summary>
    /// <param name="a">number a from interval (-infinity, +infinity)</param>
    /// <param name="b">number b from interval (-infinity, +infinity)</param>
    /// <returns></returns>
    public static double Rand(double a, double b)
    {
        // Swapped so b - a is never negative. The result lies in [a, b), and equals a when a == b.
        if (a > b)
        {
            double temp = a;
            a = b;
            b = temp;
        }
        return random.NextDouble() * (b - a) + a;
    }          
    
    /// <summary>
    /// One instance shared by every call to Rand.
    /// </summary>
    static Random random = new();
}
