using System;
using System.Windows.Forms;
using IaxClientManaged;

namespace Example
{
	// Hosts the control on a form and, once shown, drives each of its calls.
	static class Program
	{
		static void Main()
		{
			Form form = new Form();
			IaxClientManagedControl phone = new IaxClientManagedControl();
			form.Controls.Add(phone);
			// Shown fires once, after the form is first displayed, so every call runs on the UI
			// thread with the control already created.
			form.Shown += delegate
			{
				Console.WriteLine("iaxInitialize: " + phone.iaxInitialize());
				phone.SetCLIID("Alice", "100");
				Console.WriteLine("SetCLIID");
				Console.WriteLine("AcceptCallonLine(0): " + phone.AcceptCallonLine(0));
				Console.WriteLine("AcceptCallonLine(1): " + phone.AcceptCallonLine(1));
				phone.SelectLine(0);
				Console.WriteLine("SelectLine(0)");
				phone.Hold();
				Console.WriteLine("Hold");
				phone.TogglePTT(1);
				Console.WriteLine("TogglePTT(1)");
				phone.TogglePTT(0);
				Console.WriteLine("TogglePTT(0)");
				Console.WriteLine("RejectCallonLine(1): " + phone.RejectCallonLine(1));
				Console.WriteLine("HangUp: " + phone.HangUp());
				Console.WriteLine("iaxShutdown: " + phone.iaxShutdown());
			};
			// Blocks in the message loop until the form closes, and the Shown handler runs inside
			// it.
			Application.Run(form);
		}
	}
}
