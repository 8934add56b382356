// Stand-in for Gma.System.MouseKeyHook: Hook.GlobalEvents. A global Windows mouse hook cannot run here, so the
// events object never raises MouseDown.
using System;
using System.Windows.Forms;

namespace Gma.System.MouseKeyHook
{
    public interface IKeyboardMouseEvents : IDisposable
    {
        event MouseEventHandler MouseDown;
    }

    public static class Hook
    {
        public static IKeyboardMouseEvents GlobalEvents() => new GlobalMouseEvents();

        private sealed class GlobalMouseEvents : IKeyboardMouseEvents
        {
            public event MouseEventHandler MouseDown { add { } remove { } }

            public void Dispose()
            {
            }
        }
    }
}
