/*
 * Registers global keyboard shortcuts through user32 and routes the resulting hot-key messages to
 * per-instance callbacks. Each instance derives an id from its key and modifiers, registers it
 * with no window and records itself in a static id map. The thread message filter uses that map to
 * find and invoke the matching action. Unregister or Dispose removes the entry and the system
 * registration.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace Lornetec.CompareTool
{
    public class HotKey : IDisposable
    {
        /// <summary>
        /// Shared by every instance and created on the first Register, which is also the only time
        /// the message filter is attached.
        /// </summary>
        private static Dictionary<int, HotKey> _dictHotKeyToCalBackProc;

        public const int WmHotKey = 0x0312;

        private bool _disposed;

        public Key Key { get; private set; }
        public KeyModifier KeyModifiers { get; private set; }
        public Action<HotKey> Action { get; private set; }
        public int Id { get; set; }

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
        
        public HotKey(Key k, KeyModifier keyModifiers, Action<HotKey> action, bool register = true)
        {
            Key = k;
            KeyModifiers = keyModifiers;
            Action = action;
            if (register)
            {
                Register();
            }
        }

        public bool Register()
        {
            int virtualKeyCode = KeyInterop.VirtualKeyFromKey(Key);
            // Modifiers fill the high part of the id and the virtual key the low part: virtual key
            // 65 with a modifier value of 2 gives 65 + 2 * 65536 = 131137.
            Id = virtualKeyCode + ((int) KeyModifiers * 0x10000);
            // With a zero window handle, WM_HOTKEY is posted to this thread's message queue, where
            // the thread filter sees it.
            var result = RegisterHotKey(IntPtr.Zero, Id, (uint) KeyModifiers, (uint) virtualKeyCode);
            
            if (_dictHotKeyToCalBackProc == null)
            {
                _dictHotKeyToCalBackProc = new Dictionary<int, HotKey>();
                ComponentDispatcher.ThreadFilterMessage += ComponentDispatcherThreadFilterMessage;
            }

            // Added whatever RegisterHotKey returned; Add throws if the id is already in the map.
            _dictHotKeyToCalBackProc.Add(Id, this);

            return result;
        }

        public void Unregister()
        {
            HotKey hotKey;
            // The entry leaves the dictionary, so the same combination can be registered again.
            if (_dictHotKeyToCalBackProc != null && _dictHotKeyToCalBackProc.TryGetValue(Id, out hotKey))
            {
                UnregisterHotKey(IntPtr.Zero, Id);
                _dictHotKeyToCalBackProc.Remove(Id);
            }
        }

        private static void ComponentDispatcherThreadFilterMessage(ref MSG msg, ref bool handled)
        {
            if (!handled)
            {
                if (msg.message == WmHotKey)
                {
                    HotKey hotKey;
                    // wParam carries the id passed to RegisterHotKey, so it matches the map's
                    // keys.
                    if (_dictHotKeyToCalBackProc.TryGetValue((int) msg.wParam, out hotKey))
                    {
                        if (hotKey.Action != null)
                        {
                            hotKey.Action.Invoke(hotKey);
                        }
                        
                        // Set for any known id, even with no action; unknown ids are left to other
                        // handlers.
                        handled = true;
                    }
                }
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeat Dispose calls do nothing.
            if (this._disposed == false)
            {
                if (disposing == true)
                {
                    Unregister();
                }
                
                _disposed = true;
            }
        }
    }
}
