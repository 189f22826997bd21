/*
 * Drives the capture flow of a Camera2Fragment from preview and capture results by reading and
 * changing the owner's mState. In state 0 it asks the owner to crop on one result out of every
 * eight. States 1 to 3 wait on auto focus and auto exposure before calling CaptureStillPicture,
 * moving to state 4 or calling RunPrecaptureSequence along the way. The owner is required at
 * construction.
 */
using Android.Hardware.Camera2;
using Android.Runtime;
using Java.Lang;
using System;

namespace Obnevio.Mobile.Droid.View.Upload
{
    public class CameraCaptureListener : CameraCaptureSession.CaptureCallback
    {
        private readonly Camera2Fragment owner;
        private int dropcount;
        /// <summary>
        /// dropcount counts the results skipped in state 0, and dropRate is how many are skipped
        /// before each crop.
        /// </summary>
        private int dropRate = 7;

        public CameraCaptureListener(Camera2Fragment owner)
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
            // Partial and complete results run through the same logic, so a state can advance on
            // either one.
            this.Process(result, request);
        }

        public override void OnCaptureProgressed(
          CameraCaptureSession session,
          CaptureRequest request,
          CaptureResult partialResult)
        {
            this.Process(partialResult, request);
        }

        private void Process(CaptureResult result, CaptureRequest request)
        {
            switch (owner.mState)
            {
                case 0:
                    // Results 1 to 7 only raise the counter; the eighth resets it and calls
                    // ReadyToCrop, which therefore always receives 0.
                    if (dropcount < dropRate)
                    {
                        dropcount++;
                        break;
                    }
                    dropcount = 0;
                    owner.ReadyToCrop(dropcount);
                    break;
                case 1:
                    Integer afState = (Integer)result.Get(CaptureResult.ControlAfState);
                    // If no auto focus state is reported, the spinner is stopped and the picture
                    // is taken at once.
                    if (afState == null)
                    {
                        owner.StopSpinnerAction?.Invoke();
                        owner.CaptureStillPicture();
                        break;
                    }
                    // Once focus is locked, whether in focus or not, the picture is taken if
                    // exposure has converged or is unreported; otherwise the precapture sequence
                    // starts.
                    if ((int)ControlAFState.FocusedLocked == afState.IntValue() || (int)ControlAFState.NotFocusedLocked == afState.IntValue())
                    {
                        Integer aeState = (Integer)result.Get(CaptureResult.ControlAeState);
                        if (aeState == null || aeState.IntValue() == (int)ControlAEState.Converged)
                        {
                            owner.mState = 4;
                            owner.StopSpinnerAction?.Invoke();
                            owner.CaptureStillPicture();
                            break;
                        }
                        owner.RunPrecaptureSequence();
                        break;
                    }
                    // An inactive focus counts as ready on the front camera; with the back camera
                    // the listener waits for a later result.
                    if (afState.IntValue() == (int)ControlAFState.Inactive && !owner.UseBackCamera)
                    {
                        owner.mState = 4;
                        owner.StopSpinnerAction?.Invoke();
                        owner.CaptureStillPicture();
                        break;
                    }
                    break;
                case 2:
                    Integer precaptureAeState = (Integer)result.Get(CaptureResult.ControlAeState);
                    // Moves to state 3 as soon as exposure reports precapture, flash required or
                    // nothing.
                    if (precaptureAeState == null || precaptureAeState.IntValue() == (int)ControlAEState.Precapture || precaptureAeState.IntValue() == (int)ControlAEState.FlashRequired)
                    {
                        owner.mState = 3;
                        break;
                    }
                    break;
                case 3:
                    Integer waitingAeState = (Integer)result.Get(CaptureResult.ControlAeState);
                    // Takes the picture once exposure leaves precapture or reports nothing.
                    if (waitingAeState == null || waitingAeState.IntValue() != (int)ControlAEState.Precapture)
                    {
                        owner.mState = 4;
                        owner.StopSpinnerAction?.Invoke();
                        owner.CaptureStillPicture();
                        break;
                    }
                    break;
            }
        }
    }
}
