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
        /// A second open while a device is already held is ignored: the new device is closed and the
        /// open/close lock is released.
        /// </summary>
        public override void OnOpened(CameraDevice cameraDevice)
        {
            if (this.owner.mCameraDevice != null)
            {
                cameraDevice.Close();
                this.owner.mCameraOpenCloseLock.Release();
                return;
            }
            this.owner.mCameraDevice = cameraDevice;
            this.owner.CreateCameraPreviewSession();
            // The lock is released only after the preview session has been requested, so a waiting
            // close sees the finished setup.
            this.owner.mCameraOpenCloseLock.Release();
        }

        public override void OnDisconnected(CameraDevice cameraDevice)
        {
            // Only a disconnect of the current device clears the field and releases the lock; a
            // stale device is just closed, unless no device is stored yet (disconnect during open),
            // in which case the lock of the pending open is released as well.
            if (cameraDevice == this.owner.mCameraDevice)
            {
                cameraDevice.Close();
                this.owner.mCameraDevice = null;
                this.owner.mCameraOpenCloseLock.Release();
            }
            else {
                cameraDevice.Close();
                if (this.owner.mCameraDevice == null)
                    this.owner.mCameraOpenCloseLock.Release();
            }
        }

        public override void OnError(CameraDevice cameraDevice, CameraError error)
        {
            this.owner.mCameraOpenCloseLock.Release();
            cameraDevice.Close();
            this.owner.mCameraDevice = null;
            if (this.owner == null)
                return;
            this.owner.Activity?.Finish();
        }
    }
}
