// Stand-in for Silverlight's UI automation values (System.Windows.Automation): the scroll amounts an
// IScrollProvider takes, and the error for invoking a disabled element.
namespace System.Windows.Automation
{
    public enum ScrollAmount { LargeDecrement = 0, SmallDecrement = 1, NoAmount = 2, LargeIncrement = 3, SmallIncrement = 4 }

    public class ElementNotEnabledException : InvalidOperationException
    {
        public ElementNotEnabledException() : base("The element is not enabled.") { }
    }
}
