/*
 * Holds one CSV line that failed to load, with its line number and a message, all fixed at
 * construction.
 */
namespace SharedLib;

public class CsvError
{
  public CsvError(int lineNumber, string line, string message)
  {
    LineNumber = lineNumber;
    Line = line;
    Message = message;
  }

  public int LineNumber { get; private set; }
  public string Line { get; private set; }
  public string Message { get; private set; }
}
