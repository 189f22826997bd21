/*
 * Kinds of form context, Start through PATask, as named values.
 */
namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public enum FormType
    {
        Start, WorkerResume, Instance, Draft, StartDraft, Submission, PAStart, PATask
    }
}
