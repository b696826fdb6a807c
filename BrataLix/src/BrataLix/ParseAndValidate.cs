/*
 * Parses text into a T and reports an error message.
 */
namespace BrataLix
{
	public delegate bool ParseAndValidate<T>(string input, out T value, out string errorMessage);
}
