/*
 * Tests the control's calls by pointing IAXCLIENT_LOG at a temporary file and comparing the lines
 * written there with expected sequences. Each test gets a fresh control that the constructor
 * initializes and Dispose shuts down. Seen reads and then empties the file, so each assertion
 * covers only the lines logged since the previous read.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IaxClientManaged;
using Xunit;

// The iaxclient stand-in keeps process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IaxClientManaged.Tests
{
	public class ControlTests : IDisposable
	{
		string log = Path.GetTempFileName();
		IaxClientManagedControl control = new IaxClientManagedControl();

		public ControlTests()
		{
			// Set before iaxInitialize, so the startup lines asserted next land in this test's
			// file.
			Environment.SetEnvironmentVariable("IAXCLIENT_LOG", log);
			Assert.Equal(0, control.iaxInitialize());
			Assert.Equal(new[] { "initialized audio 1 with 4 lines", "formats 2 of 14", "min outgoing frame size 160", "processing thread started" }, Seen());
		}

		public void Dispose()
		{
			// Runs even after a test has shut down already; a second iaxShutdown returns 1 and
			// logs nothing.
			control.iaxShutdown();
			control.Dispose();
			File.Delete(log);
		}

		// The stand-in's lines since the last call.
		string[] Seen()
		{
			string[] lines = File.ReadAllLines(log);
			// Truncates instead of deleting, so the path that IAXCLIENT_LOG names stays valid.
			File.WriteAllText(log, "");
			return lines;
		}

		[Fact]
		public void StartAndShutDown()
		{
			Assert.Equal(1, control.iaxInitialize());
			Assert.Empty(Seen());
			Assert.Equal(0, control.iaxShutdown());
			Assert.Equal(0, control.initneeded);
			// Shutdown dumps calls and logs four 100 ms sleeps before the processing thread stops.
			Assert.Equal(new[] { "all calls dumped", "slept 100 ms", "slept 100 ms", "slept 100 ms", "slept 100 ms", "processing thread stopped", "shut down" }, Seen());
			Assert.Equal(1, control.iaxShutdown());
			Assert.Empty(Seen());
		}

		[Fact]
		public void AcceptCallonLine()
		{
			Assert.Equal(0, control.AcceptCallonLine(2));
			Assert.Equal(1, control.iTotCalls);
			// With no caller ID set, the line is answered with an empty name and number and then
			// selected. Rejecting does the reverse, selecting before rejecting.
			Assert.Equal(new[] { "line 2 answered as \"\" <>", "line 2 selected" }, Seen());
		}

		[Fact]
		public void RejectCallonLine()
		{
			Assert.Equal(0, control.RejectCallonLine(1));
			Assert.Equal(0, control.iTotCalls);
			Assert.Equal(new[] { "line 1 selected", "line 1 rejected" }, Seen());
		}

		[Fact]
		public void SelectLine()
		{
			control.SelectLine(3);
			Assert.Equal(new[] { "line 3 selected" }, Seen());
		}

		[Fact]
		public void Hold()
		{
			control.SelectLine(0);
			Seen();
			control.Hold();
			Assert.Equal(new[] { "selected line 0", "no line selected" }, Seen());
			control.Hold();
			Assert.Equal(new[] { "selected line -1" }, Seen());
		}

		[Fact]
		public void HangUp()
		{
			Assert.Equal(1, control.HangUp());
			Assert.Empty(Seen());
			control.AcceptCallonLine(1);
			Seen();
			Assert.Equal(0, control.HangUp());
			Assert.Equal(0, control.iTotCalls);
			Assert.Equal(new[] { "line 1 dumped" }, Seen());
		}

		[Fact]
		public void SetCLIID()
		{
			control.SetCLIID("Alice", "100");
			control.AcceptCallonLine(0);
			Assert.Equal(new[] { "caller id \"Alice\" <100>", "line 0 answered as \"Alice\" <100>", "line 0 selected" }, Seen());
		}

		[Fact]
		public void TogglePTT()
		{
			control.TogglePTT(1);
			// On sets the silence threshold to -99 and audio output to 1; off resets both to 0.
			Assert.Equal(new[] { "silence threshold -99", "audio output 1" }, Seen());
			control.TogglePTT(0);
			Assert.Equal(new[] { "silence threshold 0", "audio output 0" }, Seen());
		}

		[Fact]
		public void ShownOnForm()
		{
			using (Form form = new Form())
			{
				form.Controls.Add(control);
				form.Show();
				Assert.True(control.Visible && control.Controls[0].Created);
			}
		}
	}
}
