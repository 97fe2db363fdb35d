/*
 * Treats image viewer add-ons as equal when they show the same camera, comparing
 * CameraFQID.ObjectId. A null CameraFQID throws.
 */
using System.Collections.Generic;
using VideoOS.Platform.Client;

namespace BriroFen.Common.Collections
{
    public class ImageViewerAddOnEqualityComparer : IEqualityComparer<ImageViewerAddOn>
    {
        public bool Equals(ImageViewerAddOn x, ImageViewerAddOn y)
        {
            return x.CameraFQID.ObjectId == y.CameraFQID.ObjectId;
        }

        public int GetHashCode(ImageViewerAddOn obj)
        {
            return obj.CameraFQID.ObjectId.GetHashCode();
        }
    }
}
