// Stand-in for SharpShell, the library through which Explorer, the host of icon-overlay handlers, calls them. It is
// not served here and Explorer doesn't run on this machine: this holds only what the handler uses, and one public
// call through which a host asks a handler about an item.
using System.Drawing;
using SharpShell.Interop;

namespace SharpShell.Interop
{
    /// <summary>
    /// The item's attribute bits, as the shell hands them (the same values as System.IO.FileAttributes).
    /// </summary>
    [System.Flags]
    public enum FILE_ATTRIBUTE
    {
    }
}

namespace SharpShell.SharpIconOverlayHandler
{
    /// <summary>
    /// The base of an icon-overlay handler.
    /// </summary>
    public abstract class SharpIconOverlayHandler
    {
        protected abstract int GetPriority();

        protected abstract bool CanShowOverlay(string path, FILE_ATTRIBUTE attributes);

        protected abstract Icon GetOverlayIcon();

        /// <summary>
        /// What the host asks of the handler for an item: its overlay icon, or null where it shows none, and its
        /// priority among the handlers that claim the item.
        /// </summary>
        public Icon GetOverlayFor(string path, FILE_ATTRIBUTE attributes, out int priority)
        {
            priority = GetPriority();
            return CanShowOverlay(path, attributes) ? GetOverlayIcon() : null;
        }
    }
}
