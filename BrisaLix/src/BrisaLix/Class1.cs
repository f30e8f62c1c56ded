/*
 * Declares an empty public class with no members or behavior.
 */
namespace BrisaLix
{
    public class Class1
    {
    }
}
