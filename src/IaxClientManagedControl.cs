/*
 * Wraps a native IAX telephony library in a Windows Forms user control, exposing answering,
 * rejecting, hanging up, holding, line selection, caller ID and push-to-talk as public methods
 * that forward to P/Invoke entry points. The field initneeded records whether the engine is
 * running. iaxInitialize sets it to 1 after starting the processing thread, and iaxShutdown clears
 * it after stopping that thread, so call handling belongs between those two calls. iTotCalls is a
 * local count kept by this class. AcceptCallonLine raises it and HangUp lowers it; it is never
 * read back from the library.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Windows;

namespace IaxClientManaged
{
	///<summary>
	/// Summary Descriptions of IAXClient Control to C#
	///</summary>
	///
	public class IaxClientManagedControl : System.Windows.Forms.UserControl
	{
	//Control variables

		public int initneeded;
		public int iTotCalls;
		public int app_msgs_type;
		public int level_input;
		public int level_output;	
		public string app_msgs;
		LinkLabel linkLabel1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
	
		public IaxClientManagedControl()
		{
			// This call is required by the Windows.Forms Component Designer.
			InitializeComponent();
		}
		//available functions
		[DllImport("iaxclient.dll")]
		static extern int iaxc_start_processing_thread();
		[DllImport("iaxclient.dll")]
		static extern void iaxc_set_silence_threshold(double threshold);
		[DllImport("iaxclient.dll")]
		static extern void iaxc_set_formats(int preferred,int allowed);
		[DllImport("iaxclient.dll")]
		static extern void iaxc_set_min_outgoing_framesize(int f);
		[DllImport("user32.dll")]
		static extern int MessageBoxA(IntPtr hWnd , string addrLpText, string addrLpCaption, uint type);
		[DllImport("iaxclient.dll")]
		static extern int iaxc_initialize(int audioType,int lines);
		[DllImport("iaxclient.dll")]
		static extern void iaxc_call(string st1);
		[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr strcat(string du,string st1);
		[DllImport("iaxclient.dll")]
		static extern void iaxc_dump_call();
		[DllImport("iaxclient.dll")]
		static extern void iaxc_shutdown();
		[DllImport("iaxclient.dll")]
		static extern int iaxc_stop_processing_thread();
		[DllImport("iaxclient.dll")]
		static extern void iaxc_millisleep(int ms);
		[DllImport("iaxclient.dll")]
		static extern void iaxc_dump_all_calls();
		[DllImport("iaxclient.dll")]
		static extern int iaxc_select_call(int callNo);
		[DllImport("iaxclient.dll")]
		static extern int iaxc_selected_call();
		[DllImport("iaxclient.dll")]
		static extern void iaxc_set_callerid(IntPtr name,IntPtr number);
		[DllImport("iaxclient.dll")]
		static extern void iaxc_answer_call(int callNo);
		[DllImport("iaxclient.dll")]
		static extern void iaxc_reject_call();
		[DllImport("iaxclient.dll")]
		static extern void iaxc_set_audio_output(int i);
		[DllImport("iaxclient.dll")]
		static extern void iaxc_register(string user, string pass,string serv);


//Available Funcs

		public int HangUp()
		{
			// With no counted calls this returns 1 without touching the library; otherwise it ends
			// the selected call, lowers the count and returns 0.
			if(iTotCalls < 1)
				return 1;
			iaxc_dump_call();
			iTotCalls = iTotCalls - 1;
			return(0);
		}

		public int iaxInitialize()
		{
			// Returns 0 after starting the engine, 1 if it was already started or failed to start.
			if (initneeded == 1)
				return 1;
			// A negative result from the native initializer leaves initneeded at 0, so a later
			// call can try again.
			if (iaxc_initialize(1 /* AUDIO_INTERNAL_PA */, 4 /* lines */) < 0)
				return 1;
			iaxc_set_formats(2 /* IAXC_FORMAT_GSM */, 2 | 4 | 8 /* GSM, ULAW, ALAW */);
			iaxc_set_min_outgoing_framesize(160);
			iaxc_start_processing_thread();
			// initneeded is set only after the processing thread has started, and the check above
			// uses it to refuse a second initialization.
			initneeded = 1;
			return 0;
		}

		public int iaxShutdown()
		{
			int iRes = 0;
			if (initneeded == 1)
			{		
				// All calls are dropped before the wait so that they can finish while the
				// processing thread is still running.
				iaxc_dump_all_calls();
				
				// give some time for call to terminate
				long value = 4;
				// Four passes of 100 ms allow about 400 ms for the calls to end.
				do
				{
					iaxc_millisleep(100);
					value--;
				}while(value >0);
	
				// The thread is stopped before the library is shut down; clearing initneeded
				// afterwards lets iaxInitialize run again.
				iaxc_stop_processing_thread();
				iaxc_shutdown();
				initneeded = 0;
				iRes = 0;
			}
			else
				iRes = 1;
			// Returns 1 when the engine was not running, and 0 after a shutdown.
			return iRes;
		}
		
		public void Hold()
		{
			int m_iCallNo = iaxc_selected_call();
			// A negative result means no call is selected, so nothing changes; otherwise selecting
			// -1 deselects the current call without ending it.
			if(m_iCallNo >= 0)
			{
				iaxc_select_call(-1);
			}
		}

		public void SetCLIID(string Name,string PhoneNumber)
		{
			IntPtr pName;
			IntPtr pPhone;
			// Both strings are copied into unmanaged ANSI buffers and freed as soon as
			// iaxc_set_callerid returns, so the pointers are valid only during that call.
			pName = Marshal.StringToHGlobalAnsi(Name);
			pPhone = Marshal.StringToHGlobalAnsi(PhoneNumber);
			iaxc_set_callerid(pName, pPhone);

			Marshal.FreeHGlobal(pName);
			Marshal.FreeHGlobal(pPhone);
		}

		public void SelectLine(int Line)
		{
			iaxc_select_call(Line);
		}

		public Int16 AcceptCallonLine(Int16 CallNo)
		{
			// Selecting after answering makes this the current call. The count rises whatever the
			// outcome, since neither native call returns a status.
			iaxc_answer_call(CallNo);
			iaxc_select_call(CallNo);
			iTotCalls = iTotCalls + 1;
			return 0;
		}

		public Int16 RejectCallonLine(Int16 CallNo)
		{
			// The call is selected first because the reject entry point takes no call number.
			iaxc_select_call(CallNo);
			iaxc_reject_call();
			return 0;
		}

		//Used for PTT funct...
		public void TogglePTT(int iPTT)
		{
			// Any nonzero iPTT counts as pressed; the silence threshold and audio output are
			// always switched together.
			if(iPTT != 0)
			{
				iaxc_set_silence_threshold(-99);
				iaxc_set_audio_output(1);
			}
			else
			{
				iaxc_set_silence_threshold(0);
				iaxc_set_audio_output(0);
			}
		}
	
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{	
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// linkLabel1
			// 
			this.linkLabel1.Location = new System.Drawing.Point(48, 24);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(240, 16);
			this.linkLabel1.TabIndex = 0;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "IaxClientOCX Managed Version 0.1 by John Sample";
			// 
			// IaxClientManagedControl
			// 
			this.Controls.Add(this.linkLabel1);
			this.Name = "IaxClientManagedControl";
			this.Size = new System.Drawing.Size(328, 64);
			this.ResumeLayout(false);
			initneeded = 0;
			iTotCalls = 0;
		}
		#endregion

	}
}
