#pragma warning disable 1591

namespace Obnevio.Mobile.Droid {
    
    
    public partial class Resource {
        
        public partial class Drawable {
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
    }
}
#pragma warning restore 1591
