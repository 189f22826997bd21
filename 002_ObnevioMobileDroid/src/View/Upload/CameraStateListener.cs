using Android.Content;
using Android.Hardware;
using Android.Hardware.Camera2;
using System;

namespace Obnevio.Mobile.Droid.View.Upload
{
    public class CameraStateListener : CameraDevice.StateCallback
    {
        private readonly Camera2Fragment owner;

        public CameraStateListener(Camera2Fragment owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            this.owner = owner;
        }

        /// <summary>
        /// A second open while a device is already held is ignored, and the open/close lock is not
        /// released in that case.
        /// </summary>
        public override void OnOpened(CameraDevice cameraDevice)
        {
            if (this.owner.mCameraDevice != null)
                return;
            this.owner.mCameraDevice = cameraDevice;
            this.owner.CreateCameraPreviewSession();
            // The lock is released only after the preview session has been requested, so a waiting
            // close sees the finished setup.
            this.owner.mCameraOpenCloseLock.Release();
        }

        public override void OnDisconnected(CameraDevice cameraDevice)
        {
            // Only a disconnect of the current device clears the field and releases the lock; a
            // stale device is just closed.
            if (cameraDevice == this.owner.mCameraDevice)
            {
                cameraDevice.Close();
                this.owner.mCameraDevice = (CameraDevice)null;
                this.owner.mCameraOpenCloseLock.Release();
            }
            else {
                cameraDevice.Close();
            }
        }

        public override void OnError(CameraDevice cameraDevice, CameraError error)
        {
            this.owner.mCameraOpenCloseLock.Release();
            cameraDevice.Close();
            this.owner.mCameraDevice = (CameraDevice)null;
            if (this.owner == null)
                return;
            this.owner.Activity?.Finish();
        }
    }
}
