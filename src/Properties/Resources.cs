namespace SmartClient.Properties
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.CompilerServices;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    public class Resources
    {
        private static CultureInfo resourceCulture;
        private static ResourceManager resourceMan;

        internal Resources()
        {
        }

        public static Bitmap an11
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("an11", resourceCulture);
            }
        }

        public static Bitmap an21
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("an21", resourceCulture);
            }
        }

        public static byte[] AppUpdateProgress
        {
            get
            {
                return (byte[])ResourceManager.GetObject("AppUpdateProgress", resourceCulture);
            }
        }

        public static byte[] AppUpdater
        {
            get
            {
                return (byte[])ResourceManager.GetObject("AppUpdater", resourceCulture);
            }
        }

        public static string AppUpdater_exe
        {
            get
            {
                return ResourceManager.GetString("AppUpdater_exe", resourceCulture);
            }
        }

        public static Bitmap bm
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("bm", resourceCulture);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static byte[] Kjs_AppLife_Update_Controller
        {
            get
            {
                return (byte[])ResourceManager.GetObject("Kjs_AppLife_Update_Controller", resourceCulture);
            }
        }

        public static Bitmap Login_ahgs
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("Login_ahgs", resourceCulture);
            }
        }

        public static Bitmap Login_sg
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("Login_sg", resourceCulture);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("SmartClient.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        public static Bitmap splash_sg
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("splash_sg", resourceCulture);
            }
        }

        public static Bitmap splash_zhgs
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("splash_zhgs", resourceCulture);
            }
        }
    }
}
