namespace Valmebex.MicroPhocus.Properties {
    /// <summary>
    ///   A strongly-typed resource class for the program's images (Images.resx). The .resx holds
    ///   each image as PNG bytes; each property returns a new bitmap read from them.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Images {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Images() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Valmebex.MicroPhocus.Properties.Images", typeof(Images).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static global::System.Drawing.Bitmap Close {
            get {
                return GetBitmap("Close");
            }
        }
        
        public static global::System.Drawing.Bitmap cloud_icon_down {
            get {
                return GetBitmap("cloud_icon_down");
            }
        }
        
        public static global::System.Drawing.Bitmap cloud_icon_up {
            get {
                return GetBitmap("cloud_icon_up");
            }
        }
        
        public static global::System.Drawing.Bitmap Grey {
            get {
                return GetBitmap("Grey");
            }
        }
        
        public static global::System.Drawing.Bitmap HomeIcon {
            get {
                return GetBitmap("HomeIcon");
            }
        }
        
        public static global::System.Drawing.Bitmap Logger {
            get {
                return GetBitmap("Logger");
            }
        }
        
        public static global::System.Drawing.Bitmap Note {
            get {
                return GetBitmap("Note");
            }
        }
        
        public static global::System.Drawing.Bitmap Speaker {
            get {
                return GetBitmap("Speaker");
            }
        }
        
        public static global::System.Drawing.Bitmap ValmebexLogo {
            get {
                return GetBitmap("ValmebexLogo");
            }
        }
        
        /// <summary>
        ///   A bitmap read from the PNG bytes stored under name. The stream stays open for the
        ///   bitmap's lifetime, as GDI+ requires.
        /// </summary>
        private static global::System.Drawing.Bitmap GetBitmap(string name) {
            byte[] bytes = (byte[])ResourceManager.GetObject(name, resourceCulture);
            return new global::System.Drawing.Bitmap(new global::System.IO.MemoryStream(bytes));
        }
    }
}
