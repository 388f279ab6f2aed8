using System;
using System.Runtime.InteropServices;

namespace Zalvazo.WindowsHook
{
	#region Structures

	/// <summary>
	/// The KBDLLHOOKSTRUCT structure contains information about a low-level keyboard input event.
	/// </summary>
	public struct KbDllHookStruct
	{
		/// <summary>
		/// Field order and sizes follow the native KBDLLHOOKSTRUCT layout; reordering them breaks
		/// marshalling from lParam.
		/// </summary>
		private int m_vkCode;
		private int m_scanCode;
		private int m_flags;
		private int m_time;
		private IntPtr m_dwExtraInfo;

		/// <summary>Specifies a virtual-key code. The code must be a value in the range 1 to 254. </summary>
		public int VirtualKeyCode
		{
			get { return m_vkCode; }
			set { m_vkCode = value; }
		}

		/// <summary>Specifies a hardware scan code for the key. </summary>
		public int ScanCode
		{
			get { return m_scanCode; }
			set { m_scanCode = value; }
		}

		/// <summary>Specifies the extended-key flag, event-injected flag, context code, and transition-state flag. </summary>
		public int States
		{
			get { return m_flags; }
			set { m_flags = value; }
		}

		/// <summary>Specifies the time stamp for this message. </summary>
		public int Time
		{
			get { return m_time; }
			set { m_time = value; }
		}

		/// <summary>Specifies extra information associated with the message. </summary>
		public IntPtr ExtraInfo
		{
			get { return m_dwExtraInfo; }
			set { m_dwExtraInfo = value; }
		}

		/// <summary>Returns the hash code for this instance.</summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		public override int GetHashCode()
		{
			// The cast truncates ExtraInfo on 64-bit, which still gives a consistent hash because
			// Equals compares the full pointer.
			return m_vkCode ^ m_scanCode ^ m_flags ^ m_time ^ (int) m_dwExtraInfo;
		}

		/// <summary>Returns a value indicating whether this instance is equal to a specified object.</summary>
		/// <param name="obj">An object to compare with this instance.</param>
		/// <returns>true if obj is an instance of <see cref="KbDllHookStruct"/> and equals the value of this instance; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			// A boxed struct of any other type, or null, compares unequal.
			if (!(obj is KbDllHookStruct)) 
				return false; 

			return Equals((KbDllHookStruct) obj);
		}
		/// <summary>Returns a value indicating whether this instance is equal to a specified <see cref="KbDllHookStruct"/> value.</summary>
		/// <param name="other">A <see cref="KbDllHookStruct"/> value to compare to this instance.</param>
		/// <returns>true if other has the same value as this instance; otherwise, false.</returns>
		public bool Equals(KbDllHookStruct other)
		{ 
			if (m_vkCode != other.m_vkCode)
				return false;
			if (m_scanCode != other.m_scanCode)
				return false; 
			if (m_flags != other.m_flags)
				return false; 

			if (m_time != other.m_time)
				return false;

			return m_dwExtraInfo == other.m_dwExtraInfo;
		} 

		/// <summary>Returns a value indicating whether two instances of <see cref="KbDllHookStruct"/> are equal.</summary>
		/// <param name="first">A <see cref="KbDllHookStruct"/> value to compare.</param>
		/// <param name="second">A <see cref="KbDllHookStruct"/> value to compare.</param>
		/// <returns>true if first and second are equal; otherwise, false.</returns>
		public static bool operator ==(KbDllHookStruct first, KbDllHookStruct second)
		{
			return first.Equals(second);
		} 

		/// <summary>Returns a value indicating whether two instances of <see cref="KbDllHookStruct"/> are not equal.</summary>
		/// <param name="first">A <see cref="KbDllHookStruct"/> value to compare.</param>
		/// <param name="second">A <see cref="KbDllHookStruct"/> value to compare.</param>
		/// <returns>true if first and second are unequal; otherwise, false.</returns>
		public static bool operator !=(KbDllHookStruct first, KbDllHookStruct second)
		{
			return !first.Equals(second);
		} 
	}
	#endregion

	/// <summary>A <see cref="System.EventArgs"/> class that provides parameters used in the <see cref="Hook.HookInvoked"/> event</summary>
	[System.CLSCompliant(false)]
	public class HookEventArgs : EventArgs
	{
		/// <summary>
		/// Values are held as given by the hook callback; lParam points at native memory valid only
		/// during that call.
		/// </summary>
		private int m_HookCode;
		private UIntPtr m_wParam;
		private IntPtr m_lParam;
		private bool m_Handled;

		/// <summary>Creates a new instance of <see cref="HookEventArgs"/>.</summary>
		/// <param name="hookCode">A code that the hook procedure uses to determine how to process the message. 
		///			See the Platform SDK for a list of valid hook procedure codes for each hook type.</param>
		/// <param name="wParam">Identifies whether the message was sent by the current process. If the message was sent by the current process, it is nonzero; otherwise, it is NULL. </param>
		/// <param name="lParam">Points at a CWPSTRUCT structure that contains details about the message.</param>
		public HookEventArgs(int hookCode, UIntPtr wParam, IntPtr lParam)
		{
			m_HookCode = hookCode;
			m_wParam = wParam;
			m_lParam = lParam;
		}

		/// <summary>The hook code used in the <see cref="Hook.CoreHookProc"/> method. </summary>
		public int HookCode { get { return m_HookCode; } }
		/// <summary>Identifies whether the message was sent by the current process. If the message was sent by the current process, it is nonzero; otherwise, it is NULL. </summary>
		public UIntPtr wParam { get { return m_wParam; } }
		/// <summary>Points at a CWPSTRUCT structure that contains details about the message.</summary>
		public IntPtr lParam { get { return m_lParam; } }

		/// <summary>
		/// Set to true by a subscriber to stop the message going to the next hook.
		/// </summary>
		public bool Handled { get { return m_Handled; } set { m_Handled = value; } }
	}

	/// <summary>
	/// Wraps one Windows hook. Install must come before callbacks arrive, and Uninstall or Dispose
	/// removes it.
	/// </summary>
	public sealed class Hook : IDisposable 
	{
        // Declare the constructor of this class providing hook type & scope parameters.  Declare internal variables.

        private bool disposed = false;
		/// <summary>
		/// Kept in a field so the garbage collector does not free the delegate while Windows still
		/// holds a pointer to it.
		/// </summary>
		private HookProc m_filterFunc;
		private HookType m_hookType;
		private HookScope m_hookScope;

		/// <summary>
		/// Releases all resources used by <see cref="Hook"/>.
		/// </summary>
		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		private void Dispose(bool disposing) 
		{
			if (disposed == false) 
			{
				// Uninstall is safe to repeat because it checks the handle first, and the disposed
				// flag guards against running it twice anyway.
				Uninstall();
				disposed = true;
			}
		}

        /// <summary>A <see cref="System.EventHandler"/> that fires when the hook is invoked.</summary>
		[System.CLSCompliant(false)]
		public event EventHandler<HookEventArgs> HookInvoked;

		// storage of the hook handle when the hook is installed ... 0 when not
		private IntPtr m_hhook = IntPtr.Zero;
		
		// Create an object of Hook class providing hook type & scope parameters
		public Hook(HookType hook, HookScope scope) 
		{
			m_hookType = hook;
            m_hookScope = scope;
			m_filterFunc = new HookProc(CoreHookProc);
		}

		// Deconstructor
		~Hook()
		{
			// Runs if Dispose was not called, so the native hook is removed when the object is
			// collected.
			Uninstall();
		}

        /// <summary>
		/// Dispatch the <see cref="HookEventArgs"/>
		/// </summary>
		/// <param name="e">The HookEventArgs that describe the event</param>
		private void OnHookInvoked(HookEventArgs e) 
		{
			if (HookInvoked != null)
				HookInvoked(this, e);
		}
	
        // declare the CoreHookProc function that will be called by Windows when a qualified event is detected.
        // Declare the structure that will contain the information about the Windows event being fired/passed
        [System.CLSCompliant(false)]
		public IntPtr CoreHookProc(int code, UIntPtr wParam, IntPtr lParam) 
		{
			// Negative codes must be passed straight on without processing, as the hook API
			// requires.
			if (code < 0) 
				return NativeMethods.CallNextHookEx(m_hhook, code, wParam, lParam);

			HookEventArgs e = new HookEventArgs(code, wParam, lParam);
			OnHookInvoked(e);

			if (e.Handled)
				return (IntPtr) 1;

			return NativeMethods.CallNextHookEx(m_hhook, code, wParam, lParam);
		}

        // This is the function that will be called by the form to install the Windows hook
		public void Install()
		{
			// A global hook needs a module handle and thread 0; a local hook uses no module and
			// the current thread id.
			IntPtr hmod = IntPtr.Zero;
			if (m_hookScope == HookScope.Global)
				hmod = NativeMethods.LoadLibrary("User32");

#pragma warning disable 618
			// Calling Install twice overwrites m_hhook, so the first hook could then no longer be
			// removed by Uninstall.
			m_hhook = NativeMethods.SetWindowsHookEx(
				m_hookType,
				m_filterFunc,
				m_hookScope == HookScope.Global ? hmod : IntPtr.Zero,
				m_hookScope == HookScope.Global ? 0 : AppDomain.GetCurrentThreadId());
#pragma warning restore 618
		}

        // Call this method when the form is closed or the application ends to unhook from the Windows message system
		public void Uninstall()
		{
			// Zero means no hook is installed, which makes repeated calls do nothing.
			if (m_hhook != IntPtr.Zero)
			{
				NativeMethods.UnhookWindowsHookEx(m_hhook);
				m_hhook = IntPtr.Zero;
			}
		}

        /// <summary>
        /// Raw user32 and kernel32 imports used only by Hook.
        /// </summary>
        internal static class NativeMethods
        {
            [DllImport("user32.dll")]
            public static extern IntPtr SetWindowsHookEx(HookType code, HookProc func, IntPtr hInstance, int threadID);

            [DllImport("user32.dll")]
            public static extern IntPtr UnhookWindowsHookEx(IntPtr hHook);

            [DllImport("user32.dll")]
            public static extern IntPtr CallNextHookEx(IntPtr hHook, int code, UIntPtr wParam, IntPtr lParam);

            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            public static extern IntPtr LoadLibrary(string librayName);
        }
	}
}
