namespace Obnevio.Mobile.Droid.View.Upload
{
    using Android.Graphics;
    using Android.Hardware;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
    using Obnevio.Mobile.Core.Service;
    using MvvmCross;
    using System;

    /// <summary>
    /// Handles frames from the preview.
    /// </summary>
    class CroppingPreviewCallback : Java.Lang.Object, Camera.IPreviewCallback
    {
        /// <summary>
        /// Camera parameters.
        /// </summary>
        Camera.Parameters _para;

        /// <summary>
        /// The width of the visible image.
        /// </summary>
        int _width;

        /// <summary>
        /// The height of the visible image.
        /// </summary>
        int _height;

        /// <summary>
        /// Image quality.
        /// </summary>
        int _quality;

        /// <summary>
        /// The interval, in frames, at which a frame is used for detecting the quad.
        /// </summary>
        int _dropPercentage = 7;

        /// <summary>
        /// An integer value representing the amount of frames that have been dropped so far.
        /// </summary>

        int _shouldDropFrame;

        /// <summary>
        /// An action for updating the quad that displays in the viewfinder.
        /// The array will be the points of the quad, where the first 8 are in order of TopLeft, TopRight, BottomRight, BottomLeft and the last is a size representing the area of the quad.
        /// The later point is only to be used for testing.
        /// </summary>
        public Action<int[], int> _updateQuadsAction;

        /// <summary>
        /// Initializes a new instance of the CroppingPreviewCallback class.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="updateQuadsAction">An action that updates the quad in the viewfinder.</param>
        public CroppingPreviewCallback(Camera camera, Action<int[], int> updateQuadsAction)
        {
            this._para = camera.GetParameters();
            this._width = this._para.PreviewSize.Width;
            this._height = this._para.PreviewSize.Height;
            // 70 is the JPEG quality, from 0 to 100, used for frames sent to crop detection.
            this._quality = 70;

            this._updateQuadsAction = updateQuadsAction;
            this._shouldDropFrame = 0;
        }

        /// <summary>
        /// Perform actions needed when data is given from the camera.
        /// </summary>
        /// <param name="data">The image data in raw bytes.</param>
        /// <param name="camera">The camera.</param>
        public async void OnPreviewFrame(byte[] data, Camera camera)
        {
            // only uses some frames for real time cropping as all are too slow
            this._shouldDropFrame = (this._shouldDropFrame + 1) % this._dropPercentage;
            if (this._shouldDropFrame != 0)
            {
                return;
            }

            ImageProcessingRequest request = new ImageProcessingRequest();
            request.FileLocation = "temp";
            request.ProcessingOption = ImageProcessingOption.ShowCropping;
            byte[] jpegData = this.ConvertYuvToJpeg(data);
            request.Data = jpegData;

            int memoryPressure = data.Length;
            // The pressure is never removed, so it builds up with every processed frame.
            GC.AddMemoryPressure(memoryPressure);

            // async void means no caller observes an exception, so a failed detection is caught
            // here; results can arrive out of order or after the camera is released.
            try
            {
                var result = await Mvx.IoCProvider.Resolve<IImageProcessingManager>().DetectCropQuad(request);

                this._updateQuadsAction?.Invoke(result, memoryPressure);
            }
            catch (Exception)
            {
                // Crop detection failed for this frame; skip it and wait for the next one.
            }
        }

        /// <summary>
        /// Convert byte array of YUV bytes from camera to JPEG format suitable for image processing.
        /// </summary>
        /// <param name="yuvData">Byte array of YUV bytes from camera.</param>
        /// <returns>JPEG data suitable for image processing.</returns>
        private byte[] ConvertYuvToJpeg(byte[] yuvData)
        {
            // The YUV width and height must match the preview size set when this callback was
            // built; a later size change calls for a new callback.
            YuvImage yuvimage = new YuvImage(yuvData, this._para.PreviewFormat, this._width, this._height, null);

            System.IO.MemoryStream outSt = new System.IO.MemoryStream();
            yuvimage.CompressToJpeg(new Rect(0, 0, this._width, this._height), this._quality, outSt);
            return outSt.ToArray();
        }
    }
}
