// Stand-in for the Torrimex.Obdatra.Common library, which can't be had here: the application
// context, the application settings and the image loader, with only the members Sounder calls.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Torrimex.Obdatra.Common
{
    /// <summary>
    /// The application's UI context.
    /// </summary>
    public static class SingletonApplicationContext
    {
        /// <summary>
        /// Runs the delegate with state on the UI thread: the thread of the first open form,
        /// waiting for it to finish when prSynchronous is set. With no UI thread to hand over to,
        /// or when called on it, the delegate runs directly.
        /// </summary>
        public static void Invoke(Delegate method, bool prSynchronous, object state)
        {
            Form form = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;

            if (form != null && !form.IsDisposed && form.InvokeRequired)
            {
                if (prSynchronous)
                    form.Invoke(method, state);
                else
                    form.BeginInvoke(method, state);
            }
            else
            {
                method.DynamicInvoke(state);
            }
        }
    }

    /// <summary>
    /// Application settings.
    /// </summary>
    public static class AppSettingsHelper
    {
        /// <summary>
        /// The base name of the embedded images.
        /// </summary>
        public static string ImageResourceBasePath { get; set; } = "Torrimex.Obdatra.Applications.Sounder";
    }

    /// <summary>
    /// Loads images embedded in the loaded assemblies.
    /// </summary>
    public class ImageLoader
    {
        /// <summary>
        /// The one image loader.
        /// </summary>
        public static readonly ImageLoader IL = new ImageLoader();

        /// <summary>
        /// The Bitmap of the embedded resource of that full name among the loaded assemblies,
        /// or null when there is none.
        /// </summary>
        public Bitmap GetBitmap(string resourceName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;

                Stream stream = assembly.GetManifestResourceStream(resourceName);
                if (stream != null)
                {
                    using (stream)
                    {
                        return new Bitmap(stream);
                    }
                }
            }
            return null;
        }
    }
}
