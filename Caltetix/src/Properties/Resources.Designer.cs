namespace Caltetix.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Caltetix.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap IMG_COLLECT_BIG {
            get {
                object obj = ResourceManager.GetObject("IMG_COLLECT_BIG", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_COLLECT_DATA {
            get {
                object obj = ResourceManager.GetObject("IMG_COLLECT_DATA", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_COLLECT_DISAB {
            get {
                object obj = ResourceManager.GetObject("IMG_COLLECT_DISAB", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_CONNECT {
            get {
                object obj = ResourceManager.GetObject("IMG_CONNECT", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_CONNECT_BIG {
            get {
                object obj = ResourceManager.GetObject("IMG_CONNECT_BIG", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_CONNECT_DISAB {
            get {
                object obj = ResourceManager.GetObject("IMG_CONNECT_DISAB", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_CONNECT_DISAB_BIG {
            get {
                object obj = ResourceManager.GetObject("IMG_CONNECT_DISAB_BIG", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_DATALOGGER {
            get {
                object obj = ResourceManager.GetObject("IMG_DATALOGGER", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_DISCONNECT {
            get {
                object obj = ResourceManager.GetObject("IMG_DISCONNECT", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_DISCONNECT_BIG {
            get {
                object obj = ResourceManager.GetObject("IMG_DISCONNECT_BIG", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_DownBtn {
            get {
                object obj = ResourceManager.GetObject("IMG_DownBtn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_DownBtn2 {
            get {
                object obj = ResourceManager.GetObject("IMG_DownBtn2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_DWNLD_DISAB_BIG {
            get {
                object obj = ResourceManager.GetObject("IMG_DWNLD_DISAB_BIG", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_HELP {
            get {
                object obj = ResourceManager.GetObject("IMG_HELP", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_LOGGING_DISAB {
            get {
                object obj = ResourceManager.GetObject("IMG_LOGGING_DISAB", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_LOGGING_START {
            get {
                object obj = ResourceManager.GetObject("IMG_LOGGING_START", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_LOGGING_STOP {
            get {
                object obj = ResourceManager.GetObject("IMG_LOGGING_STOP", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_MONITOR {
            get {
                object obj = ResourceManager.GetObject("IMG_MONITOR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_MONITOR_DISAB {
            get {
                object obj = ResourceManager.GetObject("IMG_MONITOR_DISAB", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_MONITOR_STOP {
            get {
                object obj = ResourceManager.GetObject("IMG_MONITOR_STOP", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_Multi_Help {
            get {
                object obj = ResourceManager.GetObject("IMG_Multi_Help", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_NEXT {
            get {
                object obj = ResourceManager.GetObject("IMG_NEXT", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_NEXT_DISAB {
            get {
                object obj = ResourceManager.GetObject("IMG_NEXT_DISAB", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_PREV_DISAB {
            get {
                object obj = ResourceManager.GetObject("IMG_PREV_DISAB", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_PREVIOUS {
            get {
                object obj = ResourceManager.GetObject("IMG_PREVIOUS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_PROJECT {
            get {
                object obj = ResourceManager.GetObject("IMG_PROJECT", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_READ_NOW {
            get {
                object obj = ResourceManager.GetObject("IMG_READ_NOW", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_SENSOR {
            get {
                object obj = ResourceManager.GetObject("IMG_SENSOR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_WRKSPC_CLOSED {
            get {
                object obj = ResourceManager.GetObject("IMG_WRKSPC_CLOSED", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap IMG_WRKSPC_OPEN {
            get {
                object obj = ResourceManager.GetObject("IMG_WRKSPC_OPEN", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string logViewOverview {
            get {
                return ResourceManager.GetString("logViewOverview", resourceCulture);
            }
        }

        internal static string STR_BETA {
            get {
                return ResourceManager.GetString("STR_BETA", resourceCulture);
            }
        }
    }
}
