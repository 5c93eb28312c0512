/*
 * Provides a small command terminal dialog. The user types a command, which is wrapped in an
 * optional prefix and suffix and sent over one of two links: a serial port connection handed in by
 * the caller, or a remote module connection opened here from a port name. Every text that either
 * connection reports back is appended to a read-only response box. Receive callbacks go through
 * UpdateResponseText, which handles being called from a thread other than the UI thread. Closing
 * the window detaches the receive handlers and closes only the remote module link; a passed-in
 * serial connection stays open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NLog;

using BelveLio.Serial;
using BelveLio.Connections;
using JallaNix.Workspace.Configuration;

namespace BelveLio.Dialogs
{
	/// <summary>
	/// Summary description for TerminalWindow.
	/// </summary>
	public class TerminalWindow : DialogBase
	{
		private System.Windows.Forms.TextBox cmdTxtBox;
		private System.Windows.Forms.TextBox responseTxtBox;

		/// <summary>
		/// Set true only by the port-name constructor once MakeConnection succeeds; the serial-port
		/// constructors leave it false unless a caller sets Connected.
		/// </summary>
		private bool _connected = false;
		private SerialPortConnection _myConnect = null;
		private RemoteModuleConnection _rmConnect = null;
		private readonly Label _label1 = new Label();
		private readonly Label _label2 = new Label();
		private string _cmdPrefix = "";
		private string _cmdSuffix = "";
		private System.ComponentModel.IContainer components = null;

		private static Logger _logger = NLog.LogManager.GetLogger("*");
		private delegate void SetTextCallback(string text);

		public TerminalWindow(SerialPortConnection connection)
		{
			_myConnect = connection;
			InitializeComponent();
			InitControls();
		}

		/// <summary>
		/// The chained constructor runs first, so prefix and suffix are assigned after the controls
		/// and handlers exist; they are only read when a command is sent.
		/// </summary>
		public TerminalWindow(SerialPortConnection connection,string prefix,string suffix) : this(connection)
		{
			_cmdPrefix = prefix;
			_cmdSuffix = suffix;
		}
		/// <summary>
		/// If the link cannot be made, InitControls is skipped, so the window has no menu, labels,
		/// key handler or close handler.
		/// </summary>
		public TerminalWindow(string comm)
		{
			InitializeComponent();
			if(MakeConnection(comm))
			{
				_connected = true;
				InitControls();
			}
		}
		public TerminalWindow(string comm,string prefix,string suffix) : this(comm)
		{
			_cmdPrefix = prefix;
			_cmdSuffix = suffix;
		}
		public bool Connected
		{
			get
			{
				return _connected;
			}
			set
			{
				_connected = value;
			}
		}
		/// <summary>
		/// Stacks each label above its text box using scaled offsets, so every Location depends on
		/// the Bottom of the control placed just before it.
		/// </summary>
		private void InitControls()
		{
			ControlBox = false;


			ControlBox = false;
			MenuItem mi = new MenuItem();
			mi.Text = "Exit";
			mainMenu1.MenuItems.Add(mi);
			mi.Click += new System.EventHandler(this.Exit_Click);

			MenuItem mi1 = new MenuItem();
			mi1.Text = "Send...";
			mainMenu1.MenuItems.Add(mi1);

			MenuItem mi2 = new MenuItem();
			mi2.Text = "...with CR";
			MenuItem mi3 = new MenuItem();
			mi3.Text = "...without CR";
			mi1.MenuItems.Add(mi2);
			mi1.MenuItems.Add(mi3);
			mi2.Click+=new EventHandler(MenuSendWithCr_Click);
			mi3.Click+=new EventHandler(MenuSendWithOutCr_Click);

			Text = "Terminal Window";
			_label1.Text = "Command:";
			_label1.Location = new Point(ScaleX(5),ScaleY(5));
			_label1.Size = new Size(ScaleX(65),ScaleY(14));
			cmdTxtBox.Location = new Point(ScaleX(5),_label1.Bottom + ScaleY(2));
			this.Controls.Add(_label1);

			_label2.Text = "Response:";
			_label2.Location = new Point(ScaleX(5),cmdTxtBox.Bottom + ScaleX(5));
			_label2.Size = new Size(ScaleX(65),ScaleY(14));
			responseTxtBox.Location = new Point(ScaleX(5),_label2.Bottom + ScaleY(2));
			this.Controls.Add(_label2);

			responseTxtBox.ReadOnly = true;
			cmdTxtBox.KeyPress += new KeyPressEventHandler(cmdTxtBox_KeyPress);
			// The remote module receive handler is attached in MakeConnection, so the serial
			// handler is hooked only when no remote link exists.
			if(_rmConnect == null && _myConnect != null)
				_myConnect.RecvdMsgEvent += new SerialReceiveEvent(_myConnect_OnMessageReceived);
			
			this.Activated += new EventHandler(TerminalWindow_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(TerminalWindow_Closing);

		}
		/// <summary>
		/// Starts a probe on the port and loops until the status is CONNECTED and IsConnected is
		/// true. Each failed check shows ReConnectDialog. Any answer other than Yes closes the link
		/// and returns false; Yes retries on the port picked in the dialog. The receive handler is
		/// attached only after success.
		/// </summary>
		private bool MakeConnection(string comm)
		{
			_rmConnect = new RemoteModuleConnection("",null,comm,false);
			_rmConnect.StartProbeConnection();
			while(_rmConnect.RM_Status != ProbeStatus.CONNECTED || !_rmConnect.IsConnected)
			{
				ReConnectDialog dlg = new ReConnectDialog(comm);
				if(dlg.ShowDialog() != DialogResult.Yes)
				{
					_rmConnect.Close();
					return false;
				}
				comm = dlg.ComPort;
				_rmConnect.StartProbeConnection(comm);
			}
			_rmConnect.RecvdMsgEvent +=new RM_ReceiveEvent(_rmConnect_RecvdMsgEvent);
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			return true;
		}
		/// <summary>
		/// When called off the UI thread, re-enters itself through Invoke, which blocks until the
		/// UI thread has run it. It then appends the text plus CRLF, puts the caret at the end,
		/// scrolls to it and gives focus back to the command box.
		/// </summary>
		private void UpdateResponseText(string text)
		{
			if(responseTxtBox.InvokeRequired)
			{
				SetTextCallback d = new SetTextCallback(UpdateResponseText);
				this.Invoke(d,new object[] {text});
			}
			else
			{
				responseTxtBox.Text += (text + "\r\n");
				responseTxtBox.Focus();
				responseTxtBox.SelectionLength = 0;
				responseTxtBox.SelectionStart = responseTxtBox.Text.Length;
				responseTxtBox.ScrollToCaret();
				cmdTxtBox.Focus();
			}
		}
		/// <summary>
		/// Sends only on Enter or Escape; other keys fall through to normal typing. The text is
		/// trimmed before wrapping: with prefix "#" and an empty suffix, typing " ver " sends
		/// "#ver". If both connections are set, both get the command. The box is then cleared.
		/// </summary>
		private void cmdTxtBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if((e.KeyChar != '\r') && (e.KeyChar != (char)27)) //++1.1.1.374
				return;

			string txbox = _cmdPrefix + cmdTxtBox.Text.Trim() + _cmdSuffix;
			_logger.Debug(string.Format("Sending Text: {0}", txbox));  //++2.0.15.1
			if(_rmConnect != null) //++2.0.5
				_rmConnect.SendCommand(txbox,true);

			if(_myConnect != null) //++2.0.5
				_myConnect.Send(txbox, false, true); 
			
			cmdTxtBox.Text = "";
		}
		private void Exit_Click(Object sender,System.EventArgs e)
		{
			this.Close();
		}
		private void _myConnect_OnMessageReceived(object sender, TextUpdateEventArgs messageRcvdEventArgs)
		{
			UpdateResponseText(messageRcvdEventArgs.TextReceived);
		}
		private void _rmConnect_RecvdMsgEvent(object sender,TextUpdateEventArgs e)
		{
			UpdateResponseText(e.TextReceived);
		}

		/// <summary>
		/// Unlike the key handler, the menu sends do not trim the text or clear the box. This item
		/// passes true where the without-CR item passes false.
		/// </summary>
		private void MenuSendWithCr_Click(object sender, EventArgs e)
		{
			string txbox = _cmdPrefix + cmdTxtBox.Text + _cmdSuffix;
			
			if (_rmConnect != null) //++3.8.3b
				_rmConnect.SendCommand(txbox, true);

			if (_myConnect != null) //++3.8.3b
				_myConnect.Send(txbox, false, true);  
		}

		private void MenuSendWithOutCr_Click(object sender, EventArgs e)
		{
			string txbox = _cmdPrefix + cmdTxtBox.Text + _cmdSuffix;

			if (_rmConnect != null) //++3.8.3b
				_rmConnect.SendCommand(txbox, false);

			if (_myConnect != null) //++3.8.3b
				_myConnect.Send(txbox, false, false);
		}

		private void TerminalWindow_Activated(object sender, System.EventArgs e)
		{
			Cursor.Current = System.Windows.Forms.Cursors.Default;
		}
		/// <summary>
		/// Removes the same handlers that InitControls and MakeConnection added. Only the remote
		/// module connection is closed.
		/// </summary>
		private void TerminalWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(_rmConnect != null) //++2.0.5
			{
				_rmConnect.RecvdMsgEvent -=new RM_ReceiveEvent(_rmConnect_RecvdMsgEvent);
				_rmConnect.Close();  //++3.2a
			}
			if(_myConnect != null) //++2.0.5
				_myConnect.RecvdMsgEvent -=new SerialReceiveEvent(_myConnect_OnMessageReceived);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmdTxtBox = new System.Windows.Forms.TextBox();
			this.responseTxtBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();

			this.cmdTxtBox.AcceptsReturn = true;
			this.cmdTxtBox.Location = new System.Drawing.Point(12, 19);
			this.cmdTxtBox.Name = "cmdTxtBox";
			this.cmdTxtBox.Size = new System.Drawing.Size(115, 21);
			this.cmdTxtBox.TabIndex = 0;

			this.responseTxtBox.AcceptsReturn = true;
			this.responseTxtBox.Location = new System.Drawing.Point(12, 61);
			this.responseTxtBox.Multiline = true;
			this.responseTxtBox.Name = "responseTxtBox";
			this.responseTxtBox.Size = new System.Drawing.Size(185, 109);
			this.responseTxtBox.TabIndex = 1;
			
			//
			// TerminalWindow
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.responseTxtBox);
			this.Controls.Add(this.cmdTxtBox);
			this.MinimizeBox = false;
			this.Name = "TerminalWindow";
			this.Text = "Debug";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
