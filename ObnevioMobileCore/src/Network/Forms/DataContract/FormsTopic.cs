/*
 * Collects task event names under FormsTopic.Task, so callers compare against these fields instead
 * of repeating literal strings.
 */
namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    #region Task
    public static class FormsTopic
    {
        public static class Task
        {
            /// <summary>
            /// These are mutable static fields, not constants: an assignment changes the value for
            /// every reader, and they cannot serve as switch case labels.
            /// </summary>
            public static string NewTask = "Task.New";
            public static string ClaimTask = "Task.Claim";
            public static string ReleaseTask = "Task.Release";
            public static string ReassignTask = "Task.Reassign";
            public static string SaveDraft = "Task.SaveDraft";
            public static string DeleteDraft = "Task.DeleteDraft";
            public static string ClaimDraft = "Task.ClaimDraft";
            public static string ReassignDraft = "Task.ReassignDraft";
            /// <summary>
            /// Draft and task variants are separate names, so CompleteDraft and CompleteTask never
            /// match each other.
            /// </summary>
            public static string CompleteDraft = "Task.CompleteDraft";
            public static string CancelDraft = "Task.CancelDraft";
            public static string CompleteTask = "Task.Complete";
            public static string CancelTask = "Task.Cancel";
            /// <summary>
            /// Names and values differ here: EditDueDate holds Task.DueDateModified and
            /// EditPriority holds Task.PriorityModified.
            /// </summary>
            public static string EditDueDate = "Task.DueDateModified";
            public static string EditPriority = "Task.PriorityModified";
        }
    }
    #endregion Task
}
