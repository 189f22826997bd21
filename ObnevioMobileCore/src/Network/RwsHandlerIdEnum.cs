namespace Obnevio.Mobile.Core.Network
{
    /// <summary>
    /// RWS handler ids of the calls that name their handler by name. An id is (group &lt;&lt; 16) |
    /// number, as in the handler list of BlueGreen/GetAvalibleHandlers; RwsManager checks the
    /// same ids for restore (2686984), lock (2162690), delete (3342344) and move/copy
    /// (3276816, 3276817).
    /// </summary>
    public enum RwsHandlerIdEnum
    {
        AddEntriesToRecentRequest = 0x1E0001,
        LockEntryRequest = 0x210002,
        UnlockEntryRequest = 0x210003,
        GetEntryIdFromPathRequest = 0x21002F,
        GetExportBriefcaseReasons = 0x230001,
        CheckOutEntryRequest = 0x250001,
        CheckInEntryRequest = 0x250002,
        CheckInEntryAsNewVersionRequest = 0x250003,
        UndoChecoutRequest = 0x250004,
        GetCheckOutDetailRequest = 0x250005,
        ChangeCheckOutCommentRequest = 0x250006,
        PutUnderVersionControlWithAttributeRequest = 0x260001,
        PutUnderVersionControlWithTrackAllDocumentsRequest = 0x260002,
        GetVersioningProgressRequest = 0x260003,
        RestoreEntriesRequest = 0x290008,
        CopyEntriesGetPositionAsyncRequest = 0x320010,
        MoveEntriesGetPositionAsyncRequest = 0x320011,
        DeleteMultiEntriesAsyncRequest = 0x330008,
        GetDeleteReasonsRequest = 0x330009,
    }
}
