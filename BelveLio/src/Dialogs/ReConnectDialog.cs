/*
 * Offers a retry after a failed connection: the constructor lists the ports the system reports,
 * adds the failed port if absent and preselects it, and the caller reads ComPort once the dialog
 * closes.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace BelveLio.Dialogs
{
	/// <summary>
	/// Asks whether to try the connection again after it failed, and on which port. Retry gives
	/// DialogResult.Yes, Cancel gives DialogResult.No.
	/// </summary>
	public class ReConnectDialog : DialogBase
	{
		private System.Windows.Forms.Label labelText;
		private System.Windows.Forms.ComboBox portCombo;
		private System.Windows.Forms.Button retryButton;
		private System.Windows.Forms.Button cancelButton;

		public ReConnectDialog(string comPort)
		{
			InitializeComponent();
			labelText.Text = String.Format("Could not connect on {0}.\nTry again on this port?", comPort);
			foreach (string port in SerialPort.GetPortNames())
				portCombo.Items.Add(port);
			// Keeps the failed port selectable even when the system no longer lists it.
			if (!portCombo.Items.Contains(comPort))
				portCombo.Items.Add(comPort);
			portCombo.Text = comPort;
		}

		/// <summary>
		/// The port to try next.
		/// </summary>
		public string ComPort
		{
			// Reads the combo's text rather than its selection, so a typed port name is returned
			// too.
			get { return portCombo.Text; }
		}

		private void InitializeComponent()
		{
			this.labelText = new System.Windows.Forms.Label();
			this.portCombo = new System.Windows.Forms.ComboBox();
			this.retryButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelText
			// 
			this.labelText.Location = new System.Drawing.Point(10, 14);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(219, 40);
			// 
			// portCombo
			// 
			this.portCombo.Location = new System.Drawing.Point(10, 60);
			this.portCombo.Name = "portCombo";
			this.portCombo.Size = new System.Drawing.Size(120, 22);
			// 
			// retryButton
			// 
			this.retryButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.retryButton.Location = new System.Drawing.Point(10, 94);
			this.retryButton.Name = "retryButton";
			this.retryButton.Size = new System.Drawing.Size(72, 22);
			this.retryButton.Text = "Retry";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.No;
			this.cancelButton.Location = new System.Drawing.Point(92, 94);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(72, 22);
			this.cancelButton.Text = "Cancel";
			// 
			// ReConnectDialog
			// 
			this.AcceptButton = this.retryButton;
			this.CancelButton = this.cancelButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(239, 140);
			this.Controls.Add(this.labelText);
			this.Controls.Add(this.portCombo);
			this.Controls.Add(this.retryButton);
			this.Controls.Add(this.cancelButton);
			this.MinimizeBox = false;
			this.Name = "ReConnectDialog";
			this.Text = "Connection failed";
			this.ResumeLayout(false);
		}
	}
}
