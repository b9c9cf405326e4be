/*
 * Supplies the iOS Facebook implementation to the compiled loader by fetching the IOSFacebook
 * component, adding it first if it is not there.
 */
namespace Facebook
{
    using UnityEngine;

    public class IOSFacebookLoader : FB.CompiledFacebookLoader
    {
        protected override IFacebook fb
        {
            get
            {
                return FBComponentFactory.GetComponent<IOSFacebook>(IfNotExist.AddNew);
            }
        }
    }
}
