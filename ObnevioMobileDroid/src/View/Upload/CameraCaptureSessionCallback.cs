/*
 * Handles the life cycle of the preview capture session for a Camera2Fragment. When configuration
 * succeeds, it stores the session on the owner and starts a repeating preview request whose
 * results go to mCaptureCallback on mBackgroundHandler. Camera access, null reference and illegal
 * state errors close the camera through CloseCamera, and closing the session stops the owner's
 * background thread.
 */
using Android.Hardware.Camera2;
using Android.OS;
using Android.Runtime;
using System;

namespace Obnevio.Mobile.Droid.View.Upload
{
    public class CameraCaptureSessionCallback : CameraCaptureSession.StateCallback
    {
        private readonly Camera2Fragment owner;

        /// <summary>
        /// Must be assigned before OnConfigured can fail, since it is called without a null check.
        /// </summary>
        public Action CloseCamera;

        public CameraCaptureSessionCallback(Camera2Fragment owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            this.owner = owner;
        }

        public override void OnConfigureFailed(CameraCaptureSession session)
        {
        }

        public override void OnConfigured(CameraCaptureSession session)
        {
            // If the camera is already closed, the session is not stored.
            if (owner.mCameraDevice == null)
                return;
            if (session == null)
            {
                throw new Exception();
            }
            owner.mCaptureSession = session;
            try
            {
                ConfigPreviewSession();
            }
            catch (CameraAccessException ex)
            {
                ex.PrintStackTrace();
                CloseCamera();
            }
            catch (NullReferenceException)
            {
                CloseCamera();
            }
            catch (Java.Lang.IllegalStateException)
            {
                CloseCamera();
            }
        }

        public void ConfigPreviewSession()
        {
            owner.mPreviewRequestBuilder.Set(CaptureRequest.ControlAfMode, (Java.Lang.Object)4);
            owner.SetAutoFlash(owner.mPreviewRequestBuilder);
            // The built request is kept on the owner as mPreviewRequest.
            owner.mPreviewRequest = owner.mPreviewRequestBuilder.Build();
            owner.mCaptureSession?.SetRepeatingRequest(owner.mPreviewRequest, owner.mCaptureCallback, owner.mBackgroundHandler);
        }

        public override void OnClosed(CameraCaptureSession session)
        {
            base.OnClosed(session);
            owner.StopBackgroundThread();
        }
    }
}
