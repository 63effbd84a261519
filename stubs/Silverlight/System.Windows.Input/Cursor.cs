// Stand-in for Silverlight's Cursor and Cursors (System.Windows.Input): named cursors, stored only.
namespace System.Windows.Input
{
    public sealed class Cursor
    {
        readonly string name;

        internal Cursor(string name) { this.name = name; }

        public override string ToString() => name;
    }

    public static class Cursors
    {
        public static Cursor Arrow { get; } = new Cursor("Arrow");
        public static Cursor Hand { get; } = new Cursor("Hand");
        public static Cursor None { get; } = new Cursor("None");
    }
}
