using System.Runtime.InteropServices;

namespace GoogleContactPlugin.GoogleContactInterface
{
    // The COM event source interface that GoogleContactImpl names; the plug-in raises no events.
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WorldCard_Events
    {
    }
}
