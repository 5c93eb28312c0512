/*
 * Looks up an image by key in the project's generated resource manager.
 */
using System.Drawing;
using System.Resources;

namespace BelveLio.Resources {
    public class MyResources {

        public static Image GetImage(string key) {
            // A missing key yields null, and a non-image entry throws InvalidCastException.
            return (Image)BelveLio.Properties.Resources.ResourceManager.GetObject(key);
        }
    }
}
