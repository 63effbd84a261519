// Stand-in for Silverlight's automation control patterns (System.Windows.Automation.Provider): invoking
// a button and scrolling a ScrollViewer, the two patterns the code asks peers for.
namespace System.Windows.Automation.Provider
{
    public interface IInvokeProvider
    {
        void Invoke();
    }

    public interface IScrollProvider
    {
        bool HorizontallyScrollable { get; }
        bool VerticallyScrollable { get; }
        void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount);
    }
}
