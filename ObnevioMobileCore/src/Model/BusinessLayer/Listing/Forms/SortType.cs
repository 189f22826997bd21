namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms
{
    /// <summary>
    /// Sort orders of the listings. Each ascending order has the DateDes bit (1) clear and its
    /// descending partner is the next value up, so a sort's direction is flipped by adding or
    /// subtracting one. The repository sorts start at 22 (Name_Asc_Repo): the value minus 22 is
    /// the sort index the repository service takes (lsort). RelevanceRanking_Desc_HitCount_Desc_Repo
    /// has no partner.
    /// </summary>
    public enum SortType
    {
        DateAsc = 0,
        DateDes = 1,
        DueDate = 2,
        DueDateDes = 3,
        DateCompletedAsc = 4,
        DateCompletedDes = 5,
        CreationDateAsc = 6,
        CreationDateDes = 7,
        Date = 8,
        Priority = 10,
        Process = 12,
        Initiator = 14,
        InstanceStatus = 16,
        Team = 18,
        TaskOwner = 20,
        Name_Asc_Repo = 22,
        Name_Desc_Repo = 23,
        LastModified_Asc_Repo = 24,
        LastModified_Desc_Repo = 25,
        CreationDate_Asc_Repo = 26,
        CreationDate_Desc_Repo = 27,
        TemplateName_Asc_Repo = 28,
        TemplateName_Desc_Repo = 29,
        RelevanceRanking_Desc_HitCount_Desc_Repo = 30,
        DateDeleted_Desc_Repo = 31,
        TaskName = 32,
        StartDate = 34,
        DraftName = 36,
        DateIActed = 38,
        CompletedBy = 40,
        Instance = 42
    }
}
