/*
 * Delegate that parses a string into a T, returning success plus an error message.
 */
namespace BrataLix {
  public delegate bool ParseAndValidate<T>(string input, out T value, out string errorMessage);
}
