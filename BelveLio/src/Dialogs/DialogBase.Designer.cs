namespace BelveLio.Dialogs {
    public class DialogBase : System.Windows.Forms.Form {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public DialogBase() {
            InitializeComponent();
            float x = this.CreateGraphics().DpiX;
            float y = this.CreateGraphics().DpiY;
            if (x > 96 || y > 96) _hiRes = true;
            _factorX = x / 96;
            _factorY = y / 96;
            _lndScpFctrX = y / 96;
            _lndScpFctrY = x / 96;
        }

        protected float FactorX {
            get {
                if (Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation == Microsoft.WindowsCE.Forms.ScreenOrientation.Angle270) {
                    return _lndScpFctrX;
                }
                return _factorX;
            }
        }

        protected float FactorY {
            get {
                if (Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation == Microsoft.WindowsCE.Forms.ScreenOrientation.Angle270) {
                    return _lndScpFctrY;
                }
                return _factorY;
            }
        }

        protected int ScaleX(int val) {
            if (Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation == Microsoft.WindowsCE.Forms.ScreenOrientation.Angle270) {
                return (int)(val * _lndScpFctrX);
            } else {
                return (int)(val * _factorX);
            }
        }

        protected int ScaleY(int val) {
            if (Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation == Microsoft.WindowsCE.Forms.ScreenOrientation.Angle270) {
                return (int)(val * _lndScpFctrY);
            } else {
                return (int)(val * _factorY);
            }
        }

        protected int UnScaleX(int val) {
            if (Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation == Microsoft.WindowsCE.Forms.ScreenOrientation.Angle270) {
                return (int)(val / _lndScpFctrX);
            } else {
                return (int)(val / _factorX);
            }
        }

        protected int UnScaleY(int val) {
            if (Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation == Microsoft.WindowsCE.Forms.ScreenOrientation.Angle270) {
                return (int)(val / _lndScpFctrY);
            } else {
                return (int)(val / _factorY);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing && components != null ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.Menu = this.mainMenu1;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Text = "DialogBase";
            this.AutoScroll = true;
        }

        #endregion
        protected const Microsoft.WindowsCE.Forms.ScreenOrientation LANDSCAPE = Microsoft.WindowsCE.Forms.ScreenOrientation.Angle270;
        protected float _factorX;
        protected float _factorY;
        protected float _lndScpFctrX;
        protected float _lndScpFctrY;
        public System.Windows.Forms.MainMenu mainMenu1;
        protected bool _hiRes = false;
    }
}
