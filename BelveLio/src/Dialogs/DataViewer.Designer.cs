namespace BelveLio.Dialogs
{
    partial class DataViewer
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.dataGridEx1 = new BelveLio.utils.DataGridEx();
            this.sensorNameLab = new System.Windows.Forms.Label();
            this.sensorName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // dataGridEx1
            // 
            this.dataGridEx1.Location = new System.Drawing.Point(3, 23);
            this.dataGridEx1.Name = "dataGridEx1";
            this.dataGridEx1.Size = new System.Drawing.Size(234, 268);
            this.dataGridEx1.TabIndex = 1;
            // 
            // sensorNameLab
            // 
            this.sensorNameLab.Location = new System.Drawing.Point(3, 3);
            this.sensorNameLab.Name = "sensorNameLab";
            this.sensorNameLab.Size = new System.Drawing.Size(56, 20);
            this.sensorNameLab.Text = "Sensor: ";
            // 
            // sensorName
            // 
            this.sensorName.Location = new System.Drawing.Point(59, 3);
            this.sensorName.Name = "sensorName";
            this.sensorName.Size = new System.Drawing.Size(178, 20);
            // 
            // DataViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.sensorName);
            this.Controls.Add(this.sensorNameLab);
            this.Controls.Add(this.dataGridEx1);
            this.MinimizeBox = false;
            this.Name = "DataViewer";
            this.Text = "DataViewer";
            this.ResumeLayout(false);
        }

        private BelveLio.utils.DataGridEx dataGridEx1;
        private System.Windows.Forms.Label sensorNameLab;
        private System.Windows.Forms.Label sensorName;
    }
}
