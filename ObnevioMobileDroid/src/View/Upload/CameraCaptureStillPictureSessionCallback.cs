/*
 * When a still picture capture completes, calls UnlockFocus on the owning Camera2Fragment; a null
 * owner is rejected at construction with ArgumentNullException.
 */
using Android.Hardware.Camera2;
using Android.Runtime;
using System;

namespace Obnevio.Mobile.Droid.View.Upload
{
    public class CameraCaptureStillPictureSessionCallback : CameraCaptureSession.CaptureCallback
    {
        private readonly Camera2Fragment owner;

        public CameraCaptureStillPictureSessionCallback(Camera2Fragment owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            this.owner = owner;
        }

        public override void OnCaptureCompleted(
          CameraCaptureSession session,
          CaptureRequest request,
          TotalCaptureResult result)
        {
            this.owner.UnlockFocus();
        }
    }
}
