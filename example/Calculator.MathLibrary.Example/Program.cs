namespace Calculator.MathLibrary.Example;

/// <summary>
/// Example of the library: evaluates each command-line argument and prints its value or its error code.
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        foreach (var expression in args)
        {
            var value = MathLibraryParser.Evaluate(expression, out var error);
            // On error the value is NaN, so only the error code name is printed, e.g. "1/0: NaN".
            Console.WriteLine(error == MathLibraryParser.ErrorCode.Ok ? $"{expression} = {value}" : $"{expression}: {error}");
        }
    }
}
