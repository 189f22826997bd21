/*
 * Stores COFileinfo records keyed by repository and integer id, with refresh.
 */
namespace Obnevio.Mobile.Core.Util
{
    public interface IAppDataUtil
    {
        void AddOrUpdateFileInfo(string repo, COFileinfo fileinfo);

        COFileinfo GetFileInfo(string repo, int id);

        void RemoveFileInfo(string repo, int id);

        void Refresh();
    }
}
