/*
 * Delegates argument parsing and execution to PowerArgs for dalnonoProgram. It returns 0 on
 * success, or prints any exception message and returns -1.
 */
using PowerArgs;

namespace dalnono;

class Program
{
    static async Task<int> Main(string[] args)
    {
        try
        {
            await PowerArgs.Args.InvokeMainAsync<dalnonoProgram>(args);
        }
        catch (Exception e)
        {
            if (!string.IsNullOrEmpty(e.Message)) Console.WriteLine(e.Message);
            return -1;
        }
        return 0;
    }
}
