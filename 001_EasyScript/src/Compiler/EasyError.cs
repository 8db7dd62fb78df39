/*
 * Pairs a line number with a description; both properties are private.
 */
namespace EasyScript
{
    public class EasyError
    {
        private int Line { get; set; }

        private string Description { get; set; }
    }
}
