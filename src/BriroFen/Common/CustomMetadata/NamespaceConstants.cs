/*
 * Holds the ONVIF schema namespace shared by the custom metadata XML types.
 */
namespace BriroFen.Common.CustomMetadata
{
    public class NamespaceConstants
    {
        public const string OnvifNamespace = "http://www.onvif.org/ver10/schema";
    }
}
