using System;

namespace Game.Shop
{
    /// <summary>
    /// Where the shop's camera and the previewed item stand.
    /// </summary>
    [Serializable]
    public struct PreviewVariables
    {
        public PreviewCameraPositions CameraPosition;
        public PreviewItemPositions ItemPosition;
    }
}
