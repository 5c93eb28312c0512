/*
 * Lets the user type raw commands to a DataLogger and shows the replies. A TerminalListener
 * registered under "terminal" appends each incoming message to a static buffer and raises a static
 * flag. A 250 ms UI timer polls that flag, copies the buffer into the response box and clears it.
 * Sending a command starts a tick count that either a reply or a timeout warning resets. Closing
 * the window removes the listener, and load and resize lay out the text boxes by orientation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NLog;
using System.Runtime.InteropServices;
using BelveLio.Dialogs;
using Caltetix.Model;
using Caltetix.util;
using Caltetix.Comm;

namespace Caltetix.View
{
	/// <summary>
	/// Summary description for TerminalWindow.
	/// </summary>
	public class TerminalWindow : DialogBase
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Set by SendCommandText and cleared when a reply is shown or the timeout fires; while it
		/// is set, each tick counts toward the timeout.
		/// </summary>
		private bool _commandSent = false;
		/// <summary>
		/// Static, so it is shared by every open terminal window and read by TerminalListener; it
		/// holds whether addListener accepted the "terminal" listener.
		/// </summary>
		private static bool _terminalEnabled = false;
		/// <summary>
		/// Static hand-off flags between the listener and the UI timer; replies that arrive before
		/// the next tick are collected in _response and shown together.
		/// </summary>
		private static bool _responseReceived = false;
		private static String _response = "";

		/// <summary>
		/// Margin in unscaled units, passed through ScaleX and ScaleY during layout.
		/// </summary>
		private int _pad = 10;
		/// <summary>
		/// Timer ticks since the last send that has had no reply.
		/// </summary>
		private int _elapsedTime = 0;

		private DataLogger _myLogger = null;
		private System.Windows.Forms.Label messagesLabel;
		private System.Windows.Forms.TextBox sentText;
		private System.Windows.Forms.TextBox responseText;
		private System.Windows.Forms.Label responseLabel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox cmdText;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.Button btnSend;
		private System.Windows.Forms.MenuItem menuClearResponses;

		/// <summary>
		/// Polls the reply buffer on the UI thread; it is only started if the listener was
		/// registered.
		/// </summary>
		private System.Windows.Forms.Timer _responseTimer = null;

		public TerminalWindow(DataLogger dataLogger)
		{
			_myLogger = dataLogger ;

			InitializeComponent();

			this.Initialize();
		}
		// END CTOR

		#region Event Handlers

		private void btnSend_Click(object sender, System.EventArgs e)
		{
			String cmd = "";

			// The Send button leaves the typed text in the box, unlike the Enter and Escape keys.
			cmd = this.cmdText.Text.ToUpper();
			this.SendCommandText(cmd);
		}

		private void cmdText_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			String cmd = "";

			switch (e.KeyChar)
			{
				default:
					break;
				// Enter (13) and Escape (27) both send the uppercased text and clear the input
				// box; other keys do nothing here.
				case (char)13 :
				case (char)27 :
					cmd = this.cmdText.Text.ToUpper();
					this.cmdText.Text = "";
					this.SendCommandText(cmd);
					break;
			}
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{

		}

		private void menuClearResponses_Click(object sender, System.EventArgs e)
		{
			this.responseText.Text = "";
			this.responseText.Invalidate();
		}

		private void TerminalWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Cursor.Current = Cursors.Default;
			
			// Unregisters under the same name used in Initialize, so no further replies are
			// buffered for this window.
			_myLogger.RemoveListener("terminal");
			
			this.Close();
		}

		private void TerminalWindow_Load(object sender, System.EventArgs e)
		{
			SizeF dim = this.CurrentAutoScaleDimensions;
			Boolean isHiRes = false;

			if (dim.Height == 192.0)
				isHiRes = true;

			// A square window counts as portrait.
			if (this.Width > this.Height)
			{
				Program.Log.Debug("In Landscape mode");
				this.InitializeOrientation(Constants.Orient.Landscape, isHiRes);
			}
			else
			{
				Program.Log.Debug("In Portrait mode");
				this.InitializeOrientation(Constants.Orient.Portrait, isHiRes);
			}
		}

		private void TerminalWindow_Resize(object sender, System.EventArgs e)
		{
			SizeF dim = this.CurrentAutoScaleDimensions;
			Boolean isHiRes = false;

			if (dim.Height == 192.0)
				isHiRes = true;

			if (this.Width > this.Height)
			{
				this.InitializeOrientation(Constants.Orient.Landscape, isHiRes);
			}
			else
			{
				this.InitializeOrientation(Constants.Orient.Portrait, isHiRes);
			}
		}

		#endregion

		#region Private Methods

		private void InitializeOrientation(Constants.Orient orientation, Boolean isHiRes)
		{
			// x is the scaled horizontal margin and y is half the scaled vertical margin.
			int x = this.ScaleX(this._pad);
			int h = 0;
			int y = this.ScaleY(this._pad) / 2;

			if (orientation != Constants.Orient.Portrait)
			{
				// Splits the height below the command box, less two label heights and four
				// half-margins, evenly between the two text boxes. With Height 268, cmdText.Bottom
				// 48, label height 18 and y 5, this gives (268 - 48 - 36 - 20) / 2 = 82.
				h = (this.Height - this.cmdText.Bottom - this.messagesLabel.Height * 2 - ((4 * y))) / 2;
				this.sentText.Height = h;
				this.responseText.Height = h;
				// Stacks the response label, response box, messages label and sent box from top to
				// bottom, each placed below the previous one.
				this.responseLabel.Top = this.cmdText.Bottom + y;
				this.responseText.Top = this.responseLabel.Bottom;
				this.messagesLabel.Top = this.responseText.Bottom + y;
				this.sentText.Top = this.messagesLabel.Bottom;
			}
			
			// In both orientations, the text boxes span the width less a margin on each side.
			this.sentText.Width = this.Width - 2 * x;
			this.sentText.Left = x;
			
			this.responseText.Width = this.Width - 2 *x;
			this.responseText.Left = x;
		}


		private void Initialize()
		{
			this.Text = "Terminal Window";

			this._responseTimer = new Timer();
			// With the 1200-tick limit in the tick handler, the no-response warning comes after
			// about 300 seconds.
			this._responseTimer.Interval = 250;
			this._responseTimer.Tick += new EventHandler(_responseTimer_Tick);

			this.cmdText.Enabled = true;
			this.cmdText.Focus();
			this.sentText.ScrollBars = ScrollBars.Vertical;
			this.sentText.Visible = false;

			this.cmdText.KeyPress += new KeyPressEventHandler(cmdText_KeyPress);
			this.Closing += new System.ComponentModel.CancelEventHandler(TerminalWindow_Closing);

			// If this returns false, the listener ignores all messages and the timer is never
			// started.
			_terminalEnabled = this._myLogger.addListener("terminal", new TerminalListener(_myLogger));

			if (_terminalEnabled)
				_responseTimer.Enabled = true;

			this.messagesLabel.Font = new Font("Tahoma", 8, FontStyle.Regular);
			this.messagesLabel.Text = "NOTE: Use of the terminal window to send non-status related commands to dataloggers is discouraged. Any configuration changes made in the Datalogger using the terminal window will not be saved in the LogView-managed configuration space!";
			this.messagesLabel.ForeColor = Color.Red;
			this.messagesLabel.Location = new Point(this.responseText.Left, this.responseText.Bottom + 5);
			this.messagesLabel.Width = this.responseText.Width;
			this.messagesLabel.Height = this.ScaleY(80);
		}

		private void _responseTimer_Tick(object sender, EventArgs e)
		{
			// This is checked before the timeout count, so a reply arriving in this tick resets
			// the counter and clears _commandSent first.
			if (_responseReceived)
			{
				_responseReceived = false;
				UpdateResponseText(_response);
				_response = "";
				
                _elapsedTime = 0;
				//Reset the flag
				_commandSent = false;
			}

			if (_commandSent)
                _elapsedTime = _elapsedTime + 1;

			// The state is reset after the warning, so it is shown once per unanswered command.
			if (_elapsedTime > 1200)
			{
				Cursor.Current = Cursors.Default;
				_responseReceived = false;
				MessageBox.Show("Datalogger did not respond to last command." +
					"Please check connections.", "No response",
					MessageBoxButtons.OK, MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1);

				_elapsedTime = 0;
				_commandSent = false;
			}
		}

		private void SendCommandText(String txt)
		{
			Cursor.Current = Cursors.WaitCursor;

			_myLogger.sendMessage(txt);
            // Set after the send, so counting starts on the next tick.
            _commandSent = true;
		}

		private delegate void SetTextCallback(String text);

		/// <summary>
		/// Appends rather than replaces, then moves the caret to the end so the box scrolls to the
		/// newest reply, and hands focus back to the command box.
		/// </summary>
		private void UpdateResponseText(String text)
		{
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if (this.responseText.InvokeRequired)
			{
				// Re-enters this method on the form's thread when it is called from another
				// thread.
				SetTextCallback d = new SetTextCallback(UpdateResponseText);
				this.Invoke(d, new object[] { text });
			}
			else
			{
				this.responseText.Text = this.responseText.Text + text;
				this.responseText.Focus();
				this.responseText.SelectionLength = 0;
				this.responseText.SelectionStart = this.responseText.Text.Length;
				this.responseText.ScrollToCaret();
				this.cmdText.Focus();

                Cursor.Current = Cursors.Default;
			}
		}

		#endregion

		#region Terminal Listener class

		/// <summary>
		/// Receives messages from the DataLogger and passes them to the window only through the
		/// static fields; it touches no control itself.
		/// </summary>
		internal class TerminalListener : Caltetix.Comm.IConnectionListener
		{
			DataLogger _logger = null;

			public TerminalListener(DataLogger me2)
			{
				this._logger = me2;
			}

			#region IConnectionListener Members

			public void onConnectionOpen(String connectionId)
			{
			}

			public void onConnectionClosed(String connectionId)
			{
			}

			public void onMessageReceived(String message)
			{
				if (_terminalEnabled)
				{
					// The CRLF separates replies in the text box.
					_response += message + "\r\n";
					_responseReceived = true;
				}
			}
			#endregion
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only when disposing; the base class is called in
			// both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuClearResponses = new System.Windows.Forms.MenuItem();
			this.sentText = new System.Windows.Forms.TextBox();
			this.messagesLabel = new System.Windows.Forms.Label();
			this.responseText = new System.Windows.Forms.TextBox();
			this.responseLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cmdText = new System.Windows.Forms.TextBox();
			this.btnSend = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			// 
			// menuItem1
			// 
			this.menuItem1.MenuItems.Add(this.menuItem3);
			this.menuItem1.MenuItems.Add(this.menuClearResponses);
			this.menuItem1.Text = "Menu";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "-";
			// 
			// menuClearResponses
			// 
			this.menuClearResponses.Text = "Clear Responses";
			this.menuClearResponses.Click += new System.EventHandler(this.menuClearResponses_Click);
			// 
			// sentText
			// 
			this.sentText.Location = new System.Drawing.Point(12, 160);
			this.sentText.Multiline = true;
			this.sentText.Name = "sentText";
			this.sentText.Size = new System.Drawing.Size(218, 62);
			this.sentText.TabIndex = 18;
			// 
			// messagesLabel
			// 
			this.messagesLabel.Location = new System.Drawing.Point(12, 142);
			this.messagesLabel.Name = "messagesLabel";
			this.messagesLabel.Size = new System.Drawing.Size(92, 18);
			this.messagesLabel.Text = "Sent Messages:";
			// 
			// responseText
			// 
			this.responseText.AcceptsReturn = true;
			this.responseText.Location = new System.Drawing.Point(11, 77);
			this.responseText.Multiline = true;
			this.responseText.Name = "responseText";
			this.responseText.ReadOnly = true;
			this.responseText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.responseText.Size = new System.Drawing.Size(218, 99);
			this.responseText.TabIndex = 20;
			// 
			// responseLabel
			// 
			this.responseLabel.Location = new System.Drawing.Point(12, 58);
			this.responseLabel.Name = "responseLabel";
			this.responseLabel.Size = new System.Drawing.Size(68, 18);
			this.responseLabel.Text = "Responses:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 7);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(83, 17);
			this.label2.Text = "Command:";
			// 
			// cmdText
			// 
			this.cmdText.AcceptsReturn = true;
			this.cmdText.Location = new System.Drawing.Point(12, 27);
			this.cmdText.Name = "cmdText";
			this.cmdText.Size = new System.Drawing.Size(166, 21);
			this.cmdText.TabIndex = 23;
			// 
			// btnSend
			// 
			this.btnSend.Location = new System.Drawing.Point(184, 27);
			this.btnSend.Name = "btnSend";
			this.btnSend.Size = new System.Drawing.Size(46, 21);
			this.btnSend.TabIndex = 24;
			this.btnSend.Text = "send";
			this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
			// 
			// TerminalWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.btnSend);
			this.Controls.Add(this.sentText);
			this.Controls.Add(this.messagesLabel);
			this.Controls.Add(this.responseText);
			this.Controls.Add(this.responseLabel);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cmdText);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "TerminalWindow";
			this.Text = "TerminalWindow";
			this.Load += new System.EventHandler(this.TerminalWindow_Load);
			this.Resize += new System.EventHandler(this.TerminalWindow_Resize);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
